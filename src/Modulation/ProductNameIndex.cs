namespace Modulation
{
    /// <summary>
    /// Indexes of SpectrumAnalyzer.Model.ProductName.
    /// </summary>
    public enum ProductNameIndex
    {
        TSA2012 = 0,
        VSA2017 = 1
    }
}
