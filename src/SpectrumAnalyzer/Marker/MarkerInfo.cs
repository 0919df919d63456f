namespace SpectrumAnalyzer.Marker
{
    /// <summary>
    /// One marker. SeriesIndex 0..3 names the trace it sits on (see
    /// MarkFunction.SeriesNameWhereMarkerCanLive), ValueIndex the point on that trace and Value
    /// the frequency of that point, which Reset_Markers uses to find the point again after a new
    /// sweep setting.
    /// </summary>
    public class MarkerInfo
    {
        public string Name;
        public bool Enable;
        public int SeriesIndex;
        public int ValueIndex;
        public ulong Value;
        // Index into MarkFunction.MarkerAutomaticTrackingFunctionDescription; 0 is no tracking.
        public int AutomaticTrackingFunctionIndex;

        public MarkerInfo(string _name)
        {
            Name = _name;
            Enable = false;
            SeriesIndex = 0;
            ValueIndex = 0;
            Value = 0;
            AutomaticTrackingFunctionIndex = 0;
        }
    }
}
