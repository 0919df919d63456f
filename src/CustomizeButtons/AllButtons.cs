using System;
using DongleParameter;

namespace CustomizeButtons
{
    /// <summary>
    /// Captions of the form's fixed buttons. The form dispatches on these texts (panel titles,
    /// system button Tags, key codes), so every text in one array must be distinct.
    /// </summary>
    public static class AllButtons
    {
        /// <summary>
        /// Positions in KeyButtonsDescription that the input text box handles itself.
        /// </summary>
        public enum ButtonIndex
        {
            Dot = 10,
            Minus = 11
        }

        /// <summary>
        /// Positions in SystemButtonsDescription.
        /// </summary>
        public enum SystemButtons
        {
            Search = 6
        }

        /// <summary>
        /// Panel titles. Index 9 (Marker) and 19 (Demod Setup) are clicked by the form itself.
        /// </summary>
        public static readonly string[] FunctionButtonsDescription =
        {
            "Frequency", "Sweep Time", "Reference Line", "Analog Demod",
            "Span", "Detector", "Limit Line", "Digital Demod",
            "Amplitude", "Marker", "OBW", "PSK Demod",
            "RBW", "Delta Marker", "IQ", "Trigger",
            "VBW", "Channel Power", "Clock", "Demod Setup"
        };

        /// <summary>
        /// Kept in each system button's Tag. 0, 1, 3, 4 and 5 open panels, 2 saves a hardcopy;
        /// the last three are the flash switch, the scan mode and the master run switch.
        /// </summary>
        public static readonly string[] SystemButtonsDescription =
        {
            "Preset", "Save Config", "Hardcopy", "Record", "General", "Adapter", "Search",
            "Flash", "Scan Mode", "Master"
        };

        /// <summary>
        /// Indexed by Convert.ToInt32 of a switch.
        /// </summary>
        public static readonly string[] SwitchStatusText = { "Off", "On" };

        /// <summary>
        /// Master switch caption: [0] while stopped or in single scan (a press runs a sweep),
        /// [1] while running continuously.
        /// </summary>
        public static readonly string[] MasterSwitchStatusText = { "Run", "Stop" };

        /// <summary>
        /// Indexed by the ScanMode enum.
        /// </summary>
        public static readonly string[] ScanMode = { "Continuous", "Single" };

        /// <summary>
        /// The on-screen keypad; MainForm.Get_Virtual_Key_Code maps each text to its key.
        /// </summary>
        public static readonly string[] KeyButtonsDescription =
        {
            "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", ".", "-",
            "Esc", "Back", "Up", "Down", "Left", "Right"
        };

        /// <summary>
        /// Button i applies FrequencyUnit[i] or TimeUnit[i]; [4] applies the unit shown. Stepping
        /// a value re-applies it through the first button whose text contains the shown unit, so
        /// no button names a unit that belongs to another button ("GHz" would catch "Hz"); a unit
        /// found in none falls to [4], which keeps it.
        /// </summary>
        public static readonly string[] EnterButtonsDescription = { "G / s", "M / ms", "k / us", "Hz", "Enter" };

        /// <summary>
        /// Scroll buttons: [0] left, [1] right, [2] down, [3] up.
        /// </summary>
        public static readonly string[] DirectionButtonsDescription = { "Left", "Right", "Down", "Up" };

        /// <summary>
        /// Trace buttons [0..2] toggle series 2..4; [3] density, [4] waterfall.
        /// </summary>
        public static readonly string[] SpectralAnalysisAuxiliaryFuctionButtonsDescription =
        {
            "Current", "Average", "Max Hold", "Density", "Waterfall"
        };

        /// <summary>
        /// A two-line caption: the description, then the value with its unit.
        /// </summary>
        public static string Return_Button_Text(string _Description, string _Value, string _Unit)
        {
            return _Description + Environment.NewLine + _Value + _Unit;
        }

        public static string Return_Scan_Mode_Button_Text(TSADongleInfo _TSADongle)
        {
            byte Mode = _TSADongle.TSA2012Para.ScanMode;
            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
            {
                Mode = _TSADongle.VSA2017Para.ScanMode;
            }
            return Return_Button_Text(SystemButtonsDescription[SystemButtonsDescription.Length - 2], ScanMode[Mode], string.Empty);
        }

        public static string Return_Master_Switch_Button_Text(TSADongleInfo _TSADongle)
        {
            bool Running = false;
            byte Mode = (byte)global::CustomizeButtons.ScanMode.Normal;
            string Product = SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber);
            if (Product == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
            {
                Running = _TSADongle.TSA2012Para.Run;
                Mode = _TSADongle.TSA2012Para.ScanMode;
            }
            else if (Product == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
            {
                // Bit 15 of ptlMode is the VSA2017 run switch.
                Running = (_TSADongle.VSA2017Para.ptlMode & 0x8000) != 0;
                Mode = _TSADongle.VSA2017Para.ScanMode;
            }
            return MasterSwitchStatusText[Convert.ToInt32(Running && Mode == (byte)global::CustomizeButtons.ScanMode.Normal)];
        }
    }
}
