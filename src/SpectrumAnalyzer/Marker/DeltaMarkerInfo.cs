namespace SpectrumAnalyzer.Marker
{
    /// <summary>
    /// A delta marker reads the difference End minus Start; both are indexes into
    /// MarkFunction.MarkerOfSpectrumAnalyzer. Starts as Marker1 to Marker2.
    /// </summary>
    public class DeltaMarkerInfo
    {
        public bool Enable;
        public int StartMarkerIndex;
        public int EndMarkerIndex;

        public DeltaMarkerInfo()
        {
            Enable = false;
            StartMarkerIndex = 0;
            EndMarkerIndex = 1;
        }
    }
}
