namespace SpectrumAnalyzer.ReferenceLine
{
    /// <summary>
    /// SourceSeriesIndex picks the trace a capture copies (see
    /// ReferenceLineFunction.SeriesNameWhereReferenceLineComeFrom). Until the first capture
    /// DataArray is zeros, long enough for any point count, so markers on the reference trace
    /// can always read it; a capture makes it exactly one sweep long.
    /// </summary>
    public class ReferenceLineInfo
    {
        public bool Enable;
        public int SourceSeriesIndex;
        public double[] DataArray;

        public ReferenceLineInfo(long _maxPoints)
        {
            Enable = false;
            SourceSeriesIndex = 0;
            DataArray = new double[_maxPoints];
        }
    }
}
