namespace SpectrumAnalyzer.Chart
{
    /// <summary>
    /// Indexes of tchSpectralAnalysis series: 0 axis labels, 1 density colour grid, 2 current,
    /// 3 average, 4 max, 5 upper limit, 6 lower limit, 7 reference line, 8 waterfall flag,
    /// 9-28 readout shapes.
    /// </summary>
    public enum SeriesIndexOfSpectrumAnalyzer
    {
        Raw = 2,
        UpperLimitTransparent = 5,
        LowerLimitTransparent = 6,
        Transparent = 7
    }
}
