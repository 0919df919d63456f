namespace Common
{
    /// <summary>
    /// Series index of the spectrum chart, and index into MainForm.SpectralAnalysisNormalSeriesActiveFlag:
    /// 0 axis labels, 1 density colour grid, 2 current, 3 average, 4 max, 5 upper limit,
    /// 6 lower limit, 7 reference line, 8 waterfall (only a flag: it is drawn on its own chart).
    /// </summary>
    public enum SpectralAnalysisNormalSeries
    {
        Density = 1,
        Waterfall = 8
    }
}
