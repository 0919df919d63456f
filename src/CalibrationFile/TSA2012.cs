using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalibrationFile
{
    /// <summary>
    /// Calibration data of a TSA2012 dongle, sent to the serial adapter block by block. It is read
    /// from one text file in the calibration folder with one line per block, in the order of
    /// Protocol.TSA2012Adapter.ReceiveCalibrationDataCommandSubID: the serial number line holds
    /// the serial number as text, every other line its bytes as hexadecimal pairs. In memory each
    /// block is a byte array, the serial number in ASCII.
    /// </summary>
    public static class TSA2012
    {
        private const string CalibrationFileName = "TSA2012Calibration.txt";
        private const int SerialNumberBlock = (int)Protocol.TSA2012Adapter.ReceiveCalibrationDataCommandSubID.SerialNumber;
        private const int BlockCount = (int)Protocol.TSA2012Adapter.ReceiveCalibrationDataCommandSubID.FrequencyOffset + 1;

        public static byte[][] CalibrationData = new byte[0][];

        /// <summary>
        /// False when the file is missing, has fewer lines than blocks, or a data line is not
        /// hexadecimal bytes.
        /// </summary>
        public static bool Read_Calibration_File(ref byte[][] _CalibrationData)
        {
            string path = SystemFolder.FoldersOperation.CalibrationFolderPath + "\\" + CalibrationFileName;
            if (!File.Exists(path))
                return false;

            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim() != string.Empty)
                    lines.Add(line.Trim());
            }
            if (lines.Count < BlockCount)
                return false;

            byte[][] blocks = new byte[BlockCount][];
            try
            {
                for (int i = 0; i < BlockCount; i++)
                {
                    if (i == SerialNumberBlock)
                    {
                        blocks[i] = Encoding.ASCII.GetBytes(lines[i]);
                        continue;
                    }
                    string hex = lines[i].Replace(" ", string.Empty);
                    blocks[i] = new byte[hex.Length / 2];
                    for (int j = 0; j < blocks[i].Length; j++)
                        blocks[i][j] = Convert.ToByte(hex.Substring(j * 2, 2), 16);
                }
            }
            catch (FormatException)
            {
                return false;
            }

            _CalibrationData = blocks;
            return true;
        }

        public static string Get_Serial_Number_from_Calibration_Data(byte[][] _CalibrationData)
        {
            return Encoding.ASCII.GetString(_CalibrationData[SerialNumberBlock]);
        }
    }
}
