namespace DongleParameter
{
    /// <summary>
    /// Rules shared by both models.
    /// </summary>
    public static class TSA
    {
        /// <summary>
        /// Number of points in one trace of the dongle: the TSA2012 sweep points, or the VSA2017
        /// display points of its working mode. 0 for an unknown product.
        /// </summary>
        public static ushort Return_Point_Amount(TSADongleInfo _TSADongle)
        {
            string productName = SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber);

            if (productName == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                return (ushort)_TSADongle.TSA2012Para.Points;
            if (productName == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                return (ushort)VSA2017.Get_Points(_TSADongle);
            return 0;
        }
    }
}
