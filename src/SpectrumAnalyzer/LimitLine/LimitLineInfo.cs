namespace SpectrumAnalyzer.LimitLine
{
    /// <summary>
    /// Source arrays hold the values as read from a limit-line file; destination arrays hold them
    /// spread over the sweep's points, one value per point, which is what the check and the chart
    /// use. DetectorMode indexes LimitLineFunction.LimitLineDetectorMode: 0 lower, 1 upper,
    /// 2 both. The arrays are fields because the form passes them by ref.
    /// </summary>
    public class LimitLineInfo
    {
        public bool Enable;
        public bool LimitLineUpperLimitEnable;
        public bool LimitLineLowerLimitEnable;
        public int DetectorMode;
        public bool AlarmSound;
        public bool AutoStop;
        public double[] LimitLineUpperLimitSourceArray;
        public double[] LimitLineUpperLimitDestinationArray;
        public double[] LimitLineLowerLimitSourceArray;
        public double[] LimitLineLowerLimitDestinationArray;

        public LimitLineInfo()
        {
            Enable = false;
            LimitLineUpperLimitEnable = false;
            LimitLineLowerLimitEnable = false;
            DetectorMode = 0;
            AlarmSound = false;
            AutoStop = false;
            LimitLineUpperLimitSourceArray = new double[0];
            LimitLineUpperLimitDestinationArray = new double[0];
            LimitLineLowerLimitSourceArray = new double[0];
            LimitLineLowerLimitDestinationArray = new double[0];
        }
    }
}
