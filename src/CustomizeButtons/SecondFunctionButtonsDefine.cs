/*
 * Defines every second-function table as a static array of SecondFunctionButtonInfo entries, with
 * F and U aliasing the Function and Unit enums so each row fits on one line. A table reaches the
 * screen through SecondFunctionButtons.Return_Second_Function_Button_Text. It puts entry i into
 * the Tag of button i and builds that button's caption from the entry's Description and InputUnit.
 * The loop there runs over the buttons, so entries past the last button are never shown: the
 * twelve-entry delta marker table needs a column of at least twelve buttons. The text and enable
 * arrays passed with a table must be at least as long as the shown part of the table.
 * Get_Second_Function_Button later finds a button by comparing the ID in its Tag, so it only
 * succeeds for the table currently shown.
 */
using F = CustomizeButtons.SecondFunctionButtonInfo.Function;
using U = CustomizeButtons.SecondFunctionButtonInfo.Unit;

namespace CustomizeButtons
{
    /// <summary>
    /// The second-function tables, one per panel. An ID is the table number in the high byte and
    /// the entry's position in the low byte: IDs are unique across tables, and the low byte is the
    /// index of the button that shows the entry (the form reopens the button at that index).
    /// The form finds entries by position, so the order of each table is fixed.
    /// </summary>
    public static class SecondFunctionButtonsDefine
    {
        public static readonly SecondFunctionButtonInfo[] TSA2012FrequencySecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Center Freq", 0x0100, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Start Freq", 0x0101, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Stop Freq", 0x0102, F.TextBox, U.Frequency)
        };

        /// <summary>
        /// Table 0x02 has no Stop Freq, so on a VSA2017 any button from index 2 down is hidden
        /// while this table is shown. Code that reaches Start Freq by position uses index 1 here,
        /// as it does in table 0x01.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017FrequencySecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Center Freq", 0x0200, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Start Freq", 0x0201, F.TextBox, U.Frequency)
        };

        /// <summary>
        /// A one-entry table: only button 0 stays visible, and every other button in the column is
        /// hidden. The VSA2017 span table keeps Span at the same position 0, so code that reaches
        /// Span by position needs no model check.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] TSA2012SpanSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Span", 0x0300, F.TextBox, U.Frequency)
        };

        /// <summary>
        /// VSA2017 span panel: [1] keeps the span on the centre or the start.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017SpanSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Span", 0x0400, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Span Anchor", 0x0401, F.Button, U.None),
            new SecondFunctionButtonInfo("Full Span", 0x0402, F.Button, U.None),
            new SecondFunctionButtonInfo("Zero Span", 0x0403, F.Button, U.None)
        };

        /// <summary>
        /// Ref Level is a ComboBox here but a TextBox in the VSA2017 table, so the same position
        /// opens a different editor on each model. Antenna Factor and Antenna Gain append the first
        /// unit of their UnitConversion list to the value unchanged; only Frequency and Time
        /// rescale.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] TSA2012AmplitudeSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Ref Level", 0x0500, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Amplitude Unit", 0x0501, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Antenna Factor", 0x0502, F.TextBox, U.AntennaFactor),
            new SecondFunctionButtonInfo("Antenna Gain", 0x0503, F.TextBox, U.AntennaGain),
            new SecondFunctionButtonInfo("Ext Attenuator", 0x0504, F.Button, U.None)
        };

        /// <summary>
        /// VSA2017 amplitude panel: [4] is the spectrum scale in dB per division.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017AmplitudeSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Ref Level", 0x0600, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Amplitude Unit", 0x0601, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Antenna Factor", 0x0602, F.TextBox, U.AntennaFactor),
            new SecondFunctionButtonInfo("Antenna Gain", 0x0603, F.TextBox, U.AntennaGain),
            new SecondFunctionButtonInfo("Scale/Div (dB)", 0x0604, F.TextBox, U.None)
        };

        /// <summary>
        /// With U.None the caption shows the given value as text with no unit added. The VSA2017
        /// RBW tables put RBW at position 1 with U.Frequency, so there the value passed must be a
        /// plain number that gets rescaled.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] TSA2012ResolutionBandWidthSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("RBW", 0x0700, F.ComboBox, U.None)
        };

        /// <summary>
        /// VSA2017 RBW panel in PLL mode.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017PLLResolutionBandWidthSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Auto RBW", 0x0800, F.Button, U.None),
            new SecondFunctionButtonInfo("RBW", 0x0801, F.ComboBox, U.Frequency)
        };

        /// <summary>
        /// VSA2017 RBW panel in the other modes.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017FFTResolutionBandWidthSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Auto RBW", 0x0900, F.Button, U.None),
            new SecondFunctionButtonInfo("RBW", 0x0901, F.ComboBox, U.Frequency)
        };

        /// <summary>
        /// Table 0x0A: Auto VBW sits on button 0 and the VBW list on button 1 (ID 0x0A01). Because
        /// VBW carries U.Frequency, its value is rescaled like RBW in the VSA2017 RBW tables. Auto
        /// VBW has U.None, so it shows the description with its value unchanged, or the description
        /// alone when the text is null.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017VideoBandWidthSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Auto VBW", 0x0A00, F.Button, U.None),
            new SecondFunctionButtonInfo("VBW", 0x0A01, F.ComboBox, U.Frequency)
        };

        /// <summary>
        /// Detector panel: each description is the name of a VSA2017.DetectorType member, in the order
        /// Update_Second_Function_Panel checks them; button i selects detector code 0x1000 * (i + 1).
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017DetectorTypeSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Sample", 0x0B00, F.Button, U.None),
            new SecondFunctionButtonInfo("Average", 0x0B01, F.Button, U.None),
            new SecondFunctionButtonInfo("Max", 0x0B02, F.Button, U.None),
            new SecondFunctionButtonInfo("Min", 0x0B03, F.Button, U.None),
            new SecondFunctionButtonInfo("Normal", 0x0B04, F.Button, U.None)
        };

        /// <summary>
        /// Sweep Time is picked from a list with U.None, so its caption shows the chosen entry as
        /// given. Fast Scan at position 1 is a plain Button with no editor.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] TSA2012SweepTimeSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Sweep Time", 0x0C00, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Fast Scan", 0x0C01, F.Button, U.None)
        };

        /// <summary>
        /// On the VSA2017 the sweep time is typed, and U.Time makes the caption rescale a
        /// microsecond value to the unit ReturnPerfertUnit chooses. The text box then reads back
        /// that rescaled number with its unit.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017SweepTimeSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Sweep Time", 0x0D00, F.TextBox, U.Time)
        };

        /// <summary>
        /// Table 0x0E: four Buttons with U.None, so each caption is the description alone for a
        /// null text, or the description over the bare value. No editor opens from this panel.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] ReferenceLineSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Reference Line", 0x0E00, F.Button, U.None),
            new SecondFunctionButtonInfo("Source", 0x0E01, F.Button, U.None),
            new SecondFunctionButtonInfo("Capture", 0x0E02, F.Button, U.None),
            new SecondFunctionButtonInfo("Export", 0x0E03, F.Button, U.None)
        };

        /// <summary>
        /// Marker panel. The description of [5] is the title of the Peak panel it opens.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] MarkerSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Select Marker", 0x0F00, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Marker", 0x0F01, F.Button, U.None),
            new SecondFunctionButtonInfo("Trace", 0x0F02, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Move Left", 0x0F03, F.Button, U.None),
            new SecondFunctionButtonInfo("Move Right", 0x0F04, F.Button, U.None),
            new SecondFunctionButtonInfo("Peak", 0x0F05, F.Button, U.None),
            new SecondFunctionButtonInfo("Marker to Center", 0x0F06, F.Button, U.None),
            new SecondFunctionButtonInfo("All Markers Off", 0x0F07, F.Button, U.None)
        };

        /// <summary>
        /// Peak panel; [2] looks towards lower, [3] towards higher frequencies, [5] goes back.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] PeakSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Marker", 0x1000, F.Button, U.None),
            new SecondFunctionButtonInfo("Highest Peak", 0x1001, F.Button, U.None),
            new SecondFunctionButtonInfo("Next Peak Left", 0x1002, F.Button, U.None),
            new SecondFunctionButtonInfo("Next Peak Right", 0x1003, F.Button, U.None),
            new SecondFunctionButtonInfo("Tracking", 0x1004, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Back", 0x1005, F.Button, U.None)
        };

        /// <summary>
        /// Delta marker panel: delta k takes positions 3k (switch), 3k+1 (start marker) and 3k+2
        /// (end marker); the switch handler takes k = low byte of the ID / 3.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] DeltaMarkerSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Delta 1", 0x1100, F.Button, U.None),
            new SecondFunctionButtonInfo("Delta 1 Start", 0x1101, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 1 End", 0x1102, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 2", 0x1103, F.Button, U.None),
            new SecondFunctionButtonInfo("Delta 2 Start", 0x1104, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 2 End", 0x1105, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 3", 0x1106, F.Button, U.None),
            new SecondFunctionButtonInfo("Delta 3 Start", 0x1107, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 3 End", 0x1108, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 4", 0x1109, F.Button, U.None),
            new SecondFunctionButtonInfo("Delta 4 Start", 0x110A, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Delta 4 End", 0x110B, F.ComboBox, U.None)
        };

        /// <summary>
        /// Table 0x12: nine Buttons, from the switch at 0x1200 to Auto Stop at 0x1208. Upper Limit
        /// and Load Upper sit on buttons 1 and 2, and Lower Limit and Load Lower on buttons 3 and
        /// 4, so each limit's switch comes just before its loader.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] LimitLineSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Limit Line", 0x1200, F.Button, U.None),
            new SecondFunctionButtonInfo("Upper Limit", 0x1201, F.Button, U.None),
            new SecondFunctionButtonInfo("Load Upper", 0x1202, F.Button, U.None),
            new SecondFunctionButtonInfo("Lower Limit", 0x1203, F.Button, U.None),
            new SecondFunctionButtonInfo("Load Lower", 0x1204, F.Button, U.None),
            new SecondFunctionButtonInfo("Detect Mode", 0x1205, F.Button, U.None),
            new SecondFunctionButtonInfo("Clear Alarm", 0x1206, F.Button, U.None),
            new SecondFunctionButtonInfo("Alarm Sound", 0x1207, F.Button, U.None),
            new SecondFunctionButtonInfo("Auto Stop", 0x1208, F.Button, U.None)
        };

        /// <summary>
        /// Channel BW and Signal BW are typed frequencies on buttons 3 and 4, so their values are
        /// rescaled to a fitting unit on the caption. Trace and Channels on buttons 1 and 2 are
        /// lists whose values are shown unchanged.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] ChannelPowerSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Channel Power", 0x1300, F.Button, U.None),
            new SecondFunctionButtonInfo("Trace", 0x1301, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Channels", 0x1302, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Channel BW", 0x1303, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Signal BW", 0x1304, F.TextBox, U.Frequency)
        };

        /// <summary>
        /// Table 0x14: both entries open a list editor and carry no unit, so the caption shows the
        /// selected value as given.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] IQSelectionSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("IQ Source", 0x1400, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Lowpass Filter", 0x1401, F.ComboBox, U.None)
        };

        /// <summary>
        /// A one-entry list table. Only button 0 is shown while it is active, and every other
        /// button is hidden.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] ClockSelectionSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Reference Clock", 0x1500, F.ComboBox, U.None)
        };

        /// <summary>
        /// Analog demodulation panel: each description is the name VSA2017.Return_Demodulation_Name
        /// gives its mode.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017AnalogDemodulationSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("AM", 0x1600, F.Button, U.None),
            new SecondFunctionButtonInfo("FM", 0x1601, F.Button, U.None),
            new SecondFunctionButtonInfo("PM", 0x1602, F.Button, U.None)
        };

        /// <summary>
        /// Digital demodulation panel, named like the analog one.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017DigitalDemodulationSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("MSK", 0x1700, F.Button, U.None),
            new SecondFunctionButtonInfo("GMSK", 0x1701, F.Button, U.None)
        };

        /// <summary>
        /// PSK demodulation panel, named like the analog one.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017PhaseDemodulationSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("BPSK", 0x1800, F.Button, U.None),
            new SecondFunctionButtonInfo("QPSK", 0x1801, F.Button, U.None),
            new SecondFunctionButtonInfo("8PSK", 0x1802, F.Button, U.None)
        };

        /// <summary>
        /// Table 0x19 holds a single Button. The caption is "Trigger" alone when its text is null,
        /// otherwise "Trigger" over the bare value.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017TriggerSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Trigger", 0x1900, F.Button, U.None)
        };

        /// <summary>
        /// Ratio (%) carries its percent sign in the description, and with U.None the typed ratio
        /// is shown and read back as a bare number. For example, a value of 99 shows as "Ratio (%)"
        /// over "99".
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] OccupiedBandwidthSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("OBW", 0x1A00, F.Button, U.None),
            new SecondFunctionButtonInfo("Trace", 0x1A01, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Ratio (%)", 0x1A02, F.TextBox, U.None)
        };

        /// <summary>
        /// Demodulation setup for AM, FM and PM; [6] is the time per division of the demodulated
        /// trace. [8] opens the Set Axis panel, whose title is the last digital setup description.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017AnalogDemodulationSetupSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Chart", 0x1B00, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Start Freq", 0x1B01, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Center Freq", 0x1B02, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Auto Phase", 0x1B03, F.Button, U.None),
            new SecondFunctionButtonInfo("Phase Shift", 0x1B04, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Samples/Symbol", 0x1B05, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Time/Div", 0x1B06, F.TextBox, U.Time),
            new SecondFunctionButtonInfo("Frame Period", 0x1B07, F.TextBox, U.Time),
            new SecondFunctionButtonInfo("Set Axis", 0x1B08, F.Button, U.None)
        };

        /// <summary>
        /// Demodulation setup for the digital modes. The description of the last entry is the title
        /// of the Set Axis panel.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017DigitalDemodulationSetupSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Chart", 0x1C00, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Start Freq", 0x1C01, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Center Freq", 0x1C02, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Auto Phase", 0x1C03, F.Button, U.None),
            new SecondFunctionButtonInfo("Phase Shift", 0x1C04, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Samples/Symbol", 0x1C05, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Symbol Rate", 0x1C06, F.TextBox, U.Frequency),
            new SecondFunctionButtonInfo("Frame Period", 0x1C07, F.TextBox, U.Time),
            new SecondFunctionButtonInfo("Symbols Shown", 0x1C08, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Set Axis", 0x1C09, F.Button, U.None)
        };

        /// <summary>
        /// Table 0x1D holds six typed axis values with U.None, on buttons 1 to 6 between the Chart
        /// list and the Apply and Back buttons. The left axis entries (1 to 3) are followed by the
        /// matching bottom entries (4 to 6), each as limit, step and grid count, so position 4 is
        /// the first bottom-axis entry.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] VSA2017SetAxisSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Chart", 0x1D00, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Left Max", 0x1D01, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Left Step", 0x1D02, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Left Grids", 0x1D03, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Bottom Min", 0x1D04, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Bottom Step", 0x1D05, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Bottom Grids", 0x1D06, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Apply", 0x1D07, F.Button, U.None),
            new SecondFunctionButtonInfo("Back", 0x1D08, F.Button, U.None)
        };

        /// <summary>
        /// Preset panel: [0..5] load FoldersOperation.PresetSubFolderPath[low byte of the ID].
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] PresetSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Preset 1", 0x1E00, F.Button, U.None),
            new SecondFunctionButtonInfo("Preset 2", 0x1E01, F.Button, U.None),
            new SecondFunctionButtonInfo("Preset 3", 0x1E02, F.Button, U.None),
            new SecondFunctionButtonInfo("Preset 4", 0x1E03, F.Button, U.None),
            new SecondFunctionButtonInfo("Preset 5", 0x1E04, F.Button, U.None),
            new SecondFunctionButtonInfo("Preset 6", 0x1E05, F.Button, U.None),
            new SecondFunctionButtonInfo("Load Folder", 0x1E06, F.Button, U.None),
            new SecondFunctionButtonInfo("Factory Default", 0x1E07, F.Button, U.None),
            new SecondFunctionButtonInfo("Last Setting", 0x1E08, F.Button, U.None)
        };

        /// <summary>
        /// Table 0x1F: Save on button 0, then five Buttons 0x1F01 to 0x1F05, each naming one part
        /// of the configuration.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] SaveConfigSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Save", 0x1F00, F.Button, U.None),
            new SecondFunctionButtonInfo("All", 0x1F01, F.Button, U.None),
            new SecondFunctionButtonInfo("Parameters", 0x1F02, F.Button, U.None),
            new SecondFunctionButtonInfo("Markers", 0x1F03, F.Button, U.None),
            new SecondFunctionButtonInfo("Delta Markers", 0x1F04, F.Button, U.None),
            new SecondFunctionButtonInfo("Limit Lines", 0x1F05, F.Button, U.None)
        };

        /// <summary>
        /// Table 0x20 holds seven Buttons, from Record at 0x2000 to Speed at 0x2006. None carries a
        /// unit, so the speed text passed for button 6 is shown as given under "Speed".
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] RecordSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Record", 0x2000, F.Button, U.None),
            new SecondFunctionButtonInfo("Open Record", 0x2001, F.Button, U.None),
            new SecondFunctionButtonInfo("Play", 0x2002, F.Button, U.None),
            new SecondFunctionButtonInfo("Pause", 0x2003, F.Button, U.None),
            new SecondFunctionButtonInfo("Forward", 0x2004, F.Button, U.None),
            new SecondFunctionButtonInfo("Backward", 0x2005, F.Button, U.None),
            new SecondFunctionButtonInfo("Speed", 0x2006, F.Button, U.None)
        };

        /// <summary>
        /// Density Decay is at position 0 here but at position 1 (0x2201) in the VSA2017 general
        /// table. Code that finds it by position must pick the index by model.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] GeneralSettingsOfTSA2012SecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Density Decay", 0x2100, F.ComboBox, U.None)
        };

        /// <summary>
        /// VSA2017 general settings. The frequency offset is stored in Hz.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] GeneralSettingsOfVSA2017SecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Upload Cal Table", 0x2200, F.Button, U.None),
            new SecondFunctionButtonInfo("Density Decay", 0x2201, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Freq Offset (Hz)", 0x2202, F.TextBox, U.None),
            new SecondFunctionButtonInfo("Ampl Offset (dB)", 0x2203, F.TextBox, U.None)
        };

        /// <summary>
        /// Table 0x23 is the highest table number in use, and the tables here number 0x01 to 0x23
        /// without gaps in the order declared. A new table needs an unused number to keep IDs
        /// unique, such as 0x24.
        /// </summary>
        public static readonly SecondFunctionButtonInfo[] TSA2012AdapterSecondFunctionButtons =
        {
            new SecondFunctionButtonInfo("Remote", 0x2300, F.Button, U.None),
            new SecondFunctionButtonInfo("COM Port", 0x2301, F.ComboBox, U.None),
            new SecondFunctionButtonInfo("Read Cal Data", 0x2302, F.Button, U.None),
            new SecondFunctionButtonInfo("Send Cal Data", 0x2303, F.Button, U.None),
            new SecondFunctionButtonInfo("Stop Adapter", 0x2304, F.Button, U.None)
        };
    }
}
