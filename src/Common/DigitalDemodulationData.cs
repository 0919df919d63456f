namespace Common
{
    /// <summary>
    /// Index of a digital demodulation chart in the per-chart axis arrays; the same order as
    /// Constant.DigitalDemodulationChartType.
    /// </summary>
    public enum DigitalDemodulationData
    {
        RawData,
        PhaseShift,
        EVM,
        Eye,
        Constellation
    }
}
