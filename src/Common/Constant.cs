namespace Common
{
    /// <summary>
    /// Fixed texts and tables shared by the form and the helper namespaces.
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// Enum names are shown as the chart choices, and the position of a value is the chart
        /// index (see MainForm.Get_Analog_Demodulation_Chart / Get_Digital_Demodulation_Chart).
        /// </summary>
        public enum AnalogDemodulationChartType
        {
            RawData,
            Demodulation
        }

        public enum DigitalDemodulationChartType
        {
            RawData,
            PhaseShift,
            EVM,
            Eye,
            Constellation
        }

        public enum SpectralAnalysisChartType
        {
            Spectrum
        }

        public enum SpectralAnalysisMode
        {
            Normal
        }

        /// <summary>
        /// Index into MessageText of the message shown after a file was written.
        /// </summary>
        public enum MessageIndex
        {
            FileExportMessageIndex = 6
        }

        public const string MainFormTitle = "USB Spectrum Analyzer";

        public const string EmptyString = "";

        /// <summary>
        /// One character: every reader splits on its first character only. It must not occur in
        /// label texts, nor be ',' or '#', which the marker strings use inside one record.
        /// </summary>
        public const string SeparatorString = "|";

        public static readonly string[] MessageText =
        {
            "Screen has been captured!",
            "Limit line has been loaded!",
            "Limit line file error happened!",
            "Adapter does not respond!",
            "No answer from adapter, command sent again!",
            "Serial port is not open!",
            "File has been exported!"
        };

        /// <summary>
        /// One label per text in each device row: model name, status, serial number.
        /// </summary>
        public static readonly string[] DeviceStatusPanelLabelDescriptionText = { "Device:", "Status:", "Serial No.:" };

        /// <summary>
        /// The bottom labels, in the order MainForm.Write_to_Panel fills their contents.
        /// </summary>
        public static readonly string[] SignalDescriptionText = { "Mode:", "Start:", "Stop:", "Center:", "Span:", "RBW:", "Ref Level:", "Sweep Time:" };

        /// <summary>
        /// [0] the TSA2012 and a VSA2017 in PLL (swept) mode, [1] a VSA2017 in its other working
        /// mode, [2] any demodulation.
        /// </summary>
        public static readonly string[] DongleMode = { "Swept", "FFT", "Demodulation" };

        /// <summary>
        /// [0] prefix of the reference level in the chart sub-header ("Ref: -20 [dBm]"), [1] the
        /// bottom axis title before "[unit]".
        /// </summary>
        public static readonly string[] SpectralAnalysisAxisTitle = { "Ref: ", "Frequency " };

        /// <summary>
        /// Number of series on the eye chart: two (I and Q) per displayed symbol block.
        /// </summary>
        public const int EyeChartSeriesMaxValue = 100;

        /// <summary>
        /// Channel-power arrows: [1] head width factor, [2] outside arrow length as a share of the
        /// channel edge, [3] arrow height below the top of the left axis as a share of its range.
        /// [0] is not read.
        /// </summary>
        public static readonly double[] ArrowSeriesPara = { 0d, 2d, 0.8d, 0.1d };

        /// <summary>
        /// A prefix character followed by the speed number (MainForm.Get_Speed_Value).
        /// </summary>
        public static readonly string[] RecordSpeedDescriptionText = { "x1", "x2", "x4", "x8" };

        /// <summary>
        /// File name = [0] + first 10 serial-number characters + [1] + [2].
        /// </summary>
        public static readonly string[] TSA2015_CalibrationFileName = { "Cal_", "_Table", ".txt" };
    }
}
