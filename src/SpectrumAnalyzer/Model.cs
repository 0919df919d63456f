/*
 * Maps a device serial number to its model, product family name and product description by looking
 * only at the three characters starting at index 2. The three methods repeat the same code table:
 * "418", "518", "618", "818" and "218" select the first five models, and "638" selects the sixth.
 * A null, empty or unmatched serial returns the last entry of the array in question, so each array
 * must keep its fallback entry at the end.
 */
using System;

namespace SpectrumAnalyzer
{
    class Model
    {
        /// <summary>
        /// Known families are picked through Modulation.ProductNameIndex; the last entry is the
        /// fallback.
        /// </summary>
        public static readonly String[] ProductName = { "TSA2012", "VSA2017", "Unknown" };
        public static readonly String[] ProductDescription = { "TSA4G1 USB Mini Spectrum Analyer", "TSA5G1 USB Mini Spectrum Analyer", "TSA6G1 USB Mini Spectrum Analyer", "TSA8G1 USB Mini Spectrum Analyer", "TSA12G5 USB Mini Spectrum Analyer", "VSA6G2A USB Vector Spectrum Analyer", "VSA6G2B USB Vector Spectrum Analyer", "TSA USB Spectrum Analyzer" };
        public static readonly String[] ModelType = { "TSA4G1", "TSA5G1", "TSA6G1", "TSA8G1", "TSA12G5", "VSA6G2-A", "VSA6G2-B", "Unknown" };

        public static readonly String[] DeviceStatus = { "Connected", "Disconnected" };

        /// <summary>
        /// A non-empty serial needs at least five characters, since Substring(2, 3) throws
        /// ArgumentOutOfRangeException on anything shorter.
        /// </summary>
        public static string Return_Device_Model(string _SerialNumber)
        {
            if (String.IsNullOrEmpty(_SerialNumber))
            {
                // The fallback index is taken from the array length, so it follows whatever entry
                // is last.
                return ModelType[ModelType.GetLength(0) - 1];
            }

            // For example, serial "AB638X" has "638" at indexes 2 to 4 and yields "VSA6G2-A",
            // while "AB999X" falls through to "Unknown".
            if (_SerialNumber.Substring(2, 3) == "418")
            {
                return ModelType[0];
            }
            else if (_SerialNumber.Substring(2, 3) == "518")
            {
                return ModelType[1];
            }
            else if (_SerialNumber.Substring(2, 3) == "618")
            {
                return ModelType[2];
            }
            else if (_SerialNumber.Substring(2, 3) == "818")
            {
                return ModelType[3];
            }
            else if (_SerialNumber.Substring(2, 3) == "218")
            {
                return ModelType[4];
            }
            else if (_SerialNumber.Substring(2, 3) == "638")
            {
                return ModelType[5];
            }

            return ModelType[ModelType.GetLength(0) - 1];
        }
        public static string Return_Product_Name(string _SerialNumber)
        {
            if (String.IsNullOrEmpty(_SerialNumber))
            {
                return ProductName[ProductName.GetLength(0) - 1];
            }

            // All five TSA codes share one family name, so only the "638" code yields a different
            // name.
            if (_SerialNumber.Substring(2, 3) == "418" || _SerialNumber.Substring(2, 3) == "518" || _SerialNumber.Substring(2, 3) == "618" || _SerialNumber.Substring(2, 3) == "818" || _SerialNumber.Substring(2, 3) == "218")
            {
                return ProductName[(int)Modulation.ProductNameIndex.TSA2012];
            }
            else if (_SerialNumber.Substring(2, 3) == "638")
            {
                return ProductName[(int)Modulation.ProductNameIndex.VSA2017];
            }

            return ProductName[ProductName.GetLength(0) - 1];
        }

        public static string Return_Product_Description(string _SerialNumber)
        {
            if (String.IsNullOrEmpty(_SerialNumber))
            {
                return ProductDescription[ProductDescription.GetLength(0) - 1];
            }

            if (_SerialNumber.Substring(2, 3) == "418")
            {
                return ProductDescription[0];
            }
            else if (_SerialNumber.Substring(2, 3) == "518")
            {
                return ProductDescription[1];
            }
            else if (_SerialNumber.Substring(2, 3) == "618")
            {
                return ProductDescription[2];
            }
            else if (_SerialNumber.Substring(2, 3) == "818")
            {
                return ProductDescription[3];
            }
            else if (_SerialNumber.Substring(2, 3) == "218")
            {
                return ProductDescription[4];
            }
            else if (_SerialNumber.Substring(2, 3) == "638")
            {
                return ProductDescription[5];
            }

            // Unmatched codes get the last, generic description rather than any model-specific
            // text.
            return ProductDescription[ProductDescription.GetLength(0) - 1];
        }
    }
}
