/*
 * Fills the bottom information panel from the current dongle's parameters and saves or restores
 * that panel as one separator-joined string. It also scrolls the second-function buttons and
 * handles clicks on the system and auxiliary-function buttons. Every product-specific step first
 * compares the product name derived from the dongle's serial number with the TSA2012 or VSA2017
 * entry, and does nothing for any other name. System clicks change the run state and scan mode on
 * curTSADongle and, when the run state changes in Normal scan mode, pass it to
 * Send_Command_Process. Auxiliary clicks turn chart series on or off, switching off conflicting
 * series first. lblSignalContent[7].Tag holds a timestamp shared by Write_to_Panel and
 * Update_Sweep_Time.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using Common;
using DongleParameter;
using CustomizeButtons;
using Unit;
using SpectrumAnalyzer;
using SystemFolder;
using ScreenCapture;

namespace TSA
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Writes lblSignalContent slots 0 to 7 as mode, four frequencies, RBW, amplitude and sweep
        /// time. The frequency slots differ by product: TSA2012 shows raw, start, center and stop,
        /// while VSA2017 shows start, stop, center and span. A dongle matching neither product
        /// leaves the panel unchanged.
        /// </summary>
        private void Write_to_Panel(TSADongleInfo _TSADongle)
        {
            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
            {
                // The stored start value is scaled by 10 and passed with the other values by ref
                // to Calculate_Frequency, which fills start, center and stop for the current band;
                // the initial 0, 0 and ulong.MaxValue are only the values passed in.
                ulong RawFrequency = Convert.ToUInt64(_TSADongle.TSA2012Para.StartFrequency) * 10;
                ulong StartFrequency = 0;
                ulong CenterFrequency = 0;
                ulong StopFrequency = ulong.MaxValue;
                ulong FrequencyStep = Convert.ToUInt64(_TSADongle.TSA2012Para.Step);
                uint Points = _TSADongle.TSA2012Para.Points;
                TSA2012.Calculate_Frequency(ref RawFrequency, ref StartFrequency, ref CenterFrequency, ref StopFrequency, ref FrequencyStep, ref Points, TSA2012.FrequencyBand);
                string UnitString = string.Empty;
                // Each display pair picks a unit for the value, scales the value to that unit, and
                // appends the unit text, so a value and its unit always come from the same
                // ReturnPerfertUnit call.
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, RawFrequency);
                lblSignalContent[1].Text = UnitConversion.ReturnValueWithUnit(RawFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, StartFrequency);
                lblSignalContent[2].Text = UnitConversion.ReturnValueWithUnit(StartFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, CenterFrequency);
                lblSignalContent[3].Text = UnitConversion.ReturnValueWithUnit(CenterFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, StopFrequency);
                lblSignalContent[4].Text = UnitConversion.ReturnValueWithUnit(StopFrequency, UnitString).ToString() + UnitString;
                // RBW is looked up from the dongle's RBW index rather than read directly from the
                // parameters.
                ulong RBW = TSA2012.Return_RBW_Value(TSA2012.Return_RBW_Index(_TSADongle), false);
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, RBW);
                lblSignalContent[5].Text = UnitConversion.ReturnValueWithUnit(RBW, UnitString).ToString() + UnitString;
                // Amplitude is an index into AmplitudeArray, shown with at most two decimals and
                // followed by the unit selected by AmplitudeUnitIndex.
                lblSignalContent[6].Text = TSA2012.AmplitudeArray[_TSADongle.TSA2012Para.Amplitude].ToString("0.##") + UnitConversion.AmplitudeUnit[_TSADongle.TSA2012Para.AmplitudeUnitIndex];
                lblSignalContent[0].Text = Constant.DongleMode[0];
                // The sweep-time slot is blanked and stamped with the current time, so a later
                // Update_Sweep_Time measures elapsed time from this refresh.
                lblSignalContent[7].Text = Constant.EmptyString;
                lblSignalContent[7].Tag = DateTime.Now;
            }
            else if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
            {
                ulong StartFrequency = _TSADongle.VSA2017Para.StartFrequency;
                // Stop is derived as start plus span, e.g. start 100 and span 50 give stop 150, in
                // the same units as the stored parameters.
                ulong StopFrequency = _TSADongle.VSA2017Para.StartFrequency + _TSADongle.VSA2017Para.SpanFrequency;
                ulong CenterFrequency = _TSADongle.VSA2017Para.CenterFrequency;
                ulong SpanFrequency = _TSADongle.VSA2017Para.SpanFrequency;
                double RBW = _TSADongle.VSA2017Para.RBW;
                ulong SweepTime = VSA2017.Get_Sweep_Time(_TSADongle);
                string UnitString = string.Empty;
                // With no demodulation, the working mode is turned into a boolean and then a byte,
                // so any nonzero mode selects DongleMode[1] and zero selects DongleMode[0]; any
                // demodulation mode shows DongleMode[2].
                if (_TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(VSA2017.DemodulationMode.Null))
                {
                    lblSignalContent[0].Text = Constant.DongleMode[Convert.ToByte(Convert.ToBoolean(VSA2017.Get_Dongle_Working_Mode(_TSADongle)))];
                }
                else
                {
                    lblSignalContent[0].Text = Constant.DongleMode[2];
                }
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, StartFrequency);
                lblSignalContent[1].Text = UnitConversion.ReturnValueWithUnit(StartFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, StopFrequency);
                lblSignalContent[2].Text = UnitConversion.ReturnValueWithUnit(StopFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, CenterFrequency);
                lblSignalContent[3].Text = UnitConversion.ReturnValueWithUnit(CenterFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, SpanFrequency);
                lblSignalContent[4].Text = UnitConversion.ReturnValueWithUnit(SpanFrequency, UnitString).ToString() + UnitString;
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, RBW);
                lblSignalContent[5].Text = UnitConversion.ReturnValueWithUnit(RBW, UnitString).ToString() + UnitString;
                // The shown amplitude adds AdditionalValueForUnit to the stored amplitude and has
                // no fixed number format, unlike the TSA2012 branch.
                lblSignalContent[6].Text = (_TSADongle.VSA2017Para.Amplitude + _TSADongle.VSA2017Para.AdditionalValueForUnit).ToString() + UnitConversion.AmplitudeUnit[_TSADongle.VSA2017Para.AmplitudeUnitIndex];
                UnitString = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Time, SweepTime);
                // VSA2017 takes the sweep time from Get_Sweep_Time and does not set the slot's
                // Tag, so Update_Sweep_Time depends on a timestamp stored elsewhere.
                lblSignalContent[7].Text = UnitConversion.ReturnValueWithUnit(SweepTime, UnitString).ToString() + UnitString;
            }
        }

        /// <summary>
        /// Shows the time since the timestamp in lblSignalContent[7].Tag and returns it. The Tag
        /// must hold a DateTime from Write_to_Panel or an earlier call.
        /// </summary>
        private ulong Update_Sweep_Time()
        {
            DateTime now = DateTime.Now;
            DateTime start = Convert.ToDateTime(lblSignalContent[7].Tag);
            // Milliseconds times 1000 gives microseconds, e.g. 12.5 ms becomes 12500, and Convert
            // rounds the double to the nearest uint.
            uint SweepTimeTick = Convert.ToUInt32((now - start).TotalMilliseconds * 1000d);
            string SweepTimeUnit = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Time, SweepTimeTick);
            lblSignalContent[7].Text = UnitConversion.ReturnValueWithUnit(SweepTimeTick, SweepTimeUnit).ToString("0.##") + SweepTimeUnit;
            // Restamping after each reading makes the next call measure only the following
            // interval, not the total since the first stamp.
            lblSignalContent[7].Tag = DateTime.Now;
            return SweepTimeTick;
        }

        /// <summary>
        /// Joins all description texts and then all content texts, each followed by the separator,
        /// so the result keeps label order for Set_Bottom_Panel_from_Information_String to read
        /// back.
        /// </summary>
        private string Get_Dongle_Information_Panel_String()
        {
            string s = string.Empty;
            for (int i = lblSignalDescription.GetLowerBound(0); i < lblSignalDescription.GetLength(0); i++)
            {
                s += lblSignalDescription[i].Text + Common.Constant.SeparatorString;
            }
            for (int i = lblSignalContent.GetLowerBound(0); i < lblSignalContent.GetLength(0); i++)
            {
                s += lblSignalContent[i].Text + Common.Constant.SeparatorString;
            }
            // Only the last character is dropped, which removes the trailing separator when
            // SeparatorString is one character long.
            return s.Substring(0, s.Length - 1);
        }

        /// <summary>
        /// Restores the panel from a string made by Get_Dongle_Information_Panel_String. The string
        /// must hold at least as many items as there are description and content labels together.
        /// Any label text containing the separator character shifts the items that follow it.
        /// </summary>
        private void Set_Bottom_Panel_from_Information_String(string _InfoString)
        {
            // Splitting uses only the first character of SeparatorString, matching the one
            // character removed when the string was built.
            string[] items = _InfoString.Split(Common.Constant.SeparatorString.ToCharArray()[0]);

            for (int i = lblSignalDescription.GetLowerBound(0); i < lblSignalDescription.GetLength(0); i++)
            {
                lblSignalDescription[i].Text = items[i];
            }

            for (int i = lblSignalContent.GetLowerBound(0); i < lblSignalContent.GetLength(0); i++)
            {
                // Content items start right after the description items, so content label i reads
                // item i plus the number of description labels.
                lblSignalContent[i].Text = items[i + lblSignalDescription.GetLength(0)];
            }
        }

        /// <summary>
        /// Counts the visible buttons and stores that count in _ScrollButtons[1].Tag, where
        /// btnVerticalScroll_Click reads it. All scroll buttons are enabled together only when the
        /// count exceeds the number held in _ScrollButtons[0].Tag; for example, 8 visible against 6
        /// enables them, and 6 against 6 disables them.
        /// </summary>
        private void Set_ScrollButton_EnableStatus(Button[] _Buttons, ref Button[] _ScrollButtons)
        {
            int VisibleButtonCount = 0;
            for(int i = _Buttons.GetLowerBound(0); i < _Buttons.Length; i++)
            {
                if (_Buttons[i].Visible)
                {
                    VisibleButtonCount++;
                }
            }
            _ScrollButtons[1].Tag = VisibleButtonCount;
            bool CanScroll = false;
            if (VisibleButtonCount > Convert.ToInt32(_ScrollButtons[0].Tag))
            {
                CanScroll = true;
            }
            for (int i = _ScrollButtons.GetLowerBound(0); i < _ScrollButtons.Length; i++)
            {
                 _ScrollButtons[i].Enabled = CanScroll;
            }
        }

        /// <summary>
        /// Places each second-function button below scroll button 0, shifted by whole button
        /// heights so that button _ButtonIndex lands in the first slot. With height 40 and index 2,
        /// button 2 sits directly under the scroll button and button 0 sits 80 pixels above it.
        /// Left positions are kept.
        /// </summary>
        private void Relocate_SecondFunction_Button(int _ButtonIndex)
        {
            for (int i = btnSecondFunction.GetLowerBound(0); i < btnSecondFunction.GetLength(0); i++)
            {
                btnSecondFunction[i].Location = new Point(btnSecondFunction[i].Left, btnVerticalScroll[0].Top + btnVerticalScroll[0].Height + btnSecondFunction[i].Height * (i - _ButtonIndex));
            }
        }

        private void btnHorizontalScroll_Click(object sender, EventArgs e)
        {
        }

        private void btnVerticalScroll_Click(object sender, EventArgs e)
        {
            // Scrolling goes forward by default and backward only when the clicked button's text
            // equals direction description 3.
            int Direction = 1;
            if (((Button)sender).Text == CustomizeButtons.AllButtons.DirectionButtonsDescription[3])
            {
                Direction = -1;
            }
            // The index is stepped by Direction and kept between 0 and the visible count minus the
            // count in btnVerticalScroll[0].Tag; with 8 visible and 6 in the Tag it stays in 0 to
            // 2, then the buttons are moved to match.
            VerticalScrollButtonIndex = Common.Function.Variable_Increament_without_Loop(VerticalScrollButtonIndex, 0, (Convert.ToInt32(btnVerticalScroll[1].Tag) - Convert.ToInt32(btnVerticalScroll[0].Tag)), Direction);
            Relocate_SecondFunction_Button(VerticalScrollButtonIndex);
        }

        /// <summary>
        /// Reports occupied bandwidth as usable only when the function is enabled and the series it
        /// measures is active. SeriesIndex 0 checks the raw flag, 1 checks flag 3, 2 checks flag 4
        /// and 3 checks the transparent flag. Any other SeriesIndex gives false.
        /// </summary>
        private bool OccupiedBandwidthIsEnable()
        {
            if (SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable)
            {
                if (
                    (SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw] && (SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex == 0)) ||
                    (SpectralAnalysisNormalSeriesActiveFlag[3] && (SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex == 1)) ||
                    (SpectralAnalysisNormalSeriesActiveFlag[4] && (SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex == 2)) ||
                    ((SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent]) && (SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex == 3))
                    )
                {
                    return true;
                }
            }

            return false;
        }

        private void btnFunction_Click(object sender, EventArgs e)
        {
            // Every function button opens its second-function panel through the same path as the
            // panel-type system buttons.
            Display_Second_Function_Panel(sender);
        }

        private void btnSystem_Click(object sender, EventArgs e)
        {
            // Input controls are hidden before any system action, including for a Tag that matches
            // no branch.
            Set_Input_Controls_Invisible();

            // System buttons are told apart by Tag: the last description is the master switch, the
            // one before it is scan mode, the third from last is the flash switch and index 2 is
            // the hardcopy; indices 0, 1, 3, 4 and 5 open panels.
            if (Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[AllButtons.SystemButtonsDescription.Length - 1])
            {
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                {
                    if (curTSADongle.VSA2017Para.ScanMode == (byte)ScanMode.Normal)
                    {
                        // For VSA2017, bit 15 of ptlMode is treated as the run bit and is toggled
                        // without touching the lower bits, e.g. 0x0012 becomes 0x8012 and 0x8012
                        // becomes 0x0012; the button text is refreshed before the command is sent.
                        UInt16 RunBit = Convert.ToUInt16(curTSADongle.VSA2017Para.ptlMode & 0x8000);
                        if (RunBit == 0)
                        {
                            curTSADongle.VSA2017Para.ptlMode = Convert.ToUInt16(curTSADongle.VSA2017Para.ptlMode | 0x8000);
                        }
                        else
                        {
                            curTSADongle.VSA2017Para.ptlMode = Convert.ToUInt16(curTSADongle.VSA2017Para.ptlMode & 0x7FFF);
                        }
                        ((Button)sender).Text = AllButtons.Return_Master_Switch_Button_Text(curTSADongle);
                        Send_Command_Process(curTSADongle);
                    }
                    else if (curTSADongle.VSA2017Para.ScanMode == (byte)ScanMode.Single)
                    {
                        // In single scan mode the master switch leaves the run state alone and
                        // only raises SingleScanSwitchOn; no command is sent here.
                        SingleScanSwitchOn = true;
                    }
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                {
                    if (curTSADongle.TSA2012Para.ScanMode == (byte)ScanMode.Normal)
                    {
                        // TSA2012 keeps the run state as a boolean instead of a bit, but it
                        // follows the same refresh-then-send order.
                        curTSADongle.TSA2012Para.Run = !curTSADongle.TSA2012Para.Run;
                        ((Button)sender).Text = AllButtons.Return_Master_Switch_Button_Text(curTSADongle);
                        Send_Command_Process(curTSADongle);
                    }
                    else if (curTSADongle.TSA2012Para.ScanMode == (byte)ScanMode.Single)
                    {
                        SingleScanSwitchOn = true;
                    }
                }
            }
            else if (Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[AllButtons.SystemButtonsDescription.Length - 2])
            {
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                {
                    // Scan mode changes only while the run bit is set; otherwise the user is asked
                    // to run the dongle and nothing changes.
                    UInt16 RunBit = Convert.ToUInt16(curTSADongle.VSA2017Para.ptlMode & 0x8000);
                    if (RunBit != 0)
                    {
                        // ScanMode steps to the next index within the bounds of
                        // AllButtons.ScanMode, going through Variable_Increament_with_Loop.
                        curTSADongle.VSA2017Para.ScanMode = Convert.ToByte(Common.Function.Variable_Increament_with_Loop(curTSADongle.VSA2017Para.ScanMode, AllButtons.ScanMode.GetLowerBound(0), AllButtons.ScanMode.GetUpperBound(0), 1));
                        // Any mode other than Normal raises SingleScanSwitchOn and sets the master
                        // switch to status text 0; returning to Normal clears the flag and sets
                        // status text 1.
                        if (curTSADongle.VSA2017Para.ScanMode != (byte)ScanMode.Normal)
                        {
                            SingleScanSwitchOn = true;
                            btnSystem[AllButtons.SystemButtonsDescription.Length - 1].Text = AllButtons.MasterSwitchStatusText[0];
                        }
                        else
                        {
                            SingleScanSwitchOn = false;
                            btnSystem[AllButtons.SystemButtonsDescription.Length - 1].Text = AllButtons.MasterSwitchStatusText[1];
                        }
                        ((Button)sender).Text = AllButtons.Return_Scan_Mode_Button_Text(curTSADongle);
                    }
                    else
                    {
                        Display_Message("Please run the dongle first!");
                    }
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                {
                    if (curTSADongle.TSA2012Para.Run)
                    {
                        // TSA2012 cycles its scan mode the same way, but it is gated by the Run
                        // boolean.
                        curTSADongle.TSA2012Para.ScanMode = Convert.ToByte(Common.Function.Variable_Increament_with_Loop(curTSADongle.TSA2012Para.ScanMode, AllButtons.ScanMode.GetLowerBound(0), AllButtons.ScanMode.GetUpperBound(0), 1));
                        if (curTSADongle.TSA2012Para.ScanMode != (byte)ScanMode.Normal)
                        {
                            SingleScanSwitchOn = true;
                            btnSystem[AllButtons.SystemButtonsDescription.Length - 1].Text = AllButtons.MasterSwitchStatusText[0];
                        }
                        else
                        {
                            SingleScanSwitchOn = false;
                            btnSystem[AllButtons.SystemButtonsDescription.Length - 1].Text = AllButtons.MasterSwitchStatusText[1];
                        }
                        ((Button)sender).Text = AllButtons.Return_Scan_Mode_Button_Text(curTSADongle);
                    }
                    else
                    {
                        Display_Message("Please run the dongle first!");
                    }
                }
            }
            else if (Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[AllButtons.SystemButtonsDescription.Length - 3])
            {
                // Toggles the flash flag; its text uses SwitchStatusText indexed by the flag as an
                // int, false 0 and true 1.
                bFlashSwitch = !bFlashSwitch;
                ((Button)sender).Text = AllButtons.Return_Button_Text(Convert.ToString(((Button)sender).Tag), AllButtons.SwitchStatusText[Convert.ToInt32(bFlashSwitch)], string.Empty);
            }
            else if (Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[2])
            {
                // Hardcopy output goes into the dongle's subfolder under HardcopyFolderPath, and
                // every file shares one random base name, so the picture and data files can be
                // matched.
                string SN = SystemFolder.FoldersOperation.Get_SubDirectory_Path(SystemFolder.FoldersOperation.DefaultFolderPath, curTSADongle);
                string RandomFileName = Common.Function.Random_File_Name();
                string SaveFilePath = SystemFolder.FoldersOperation.HardcopyFolderPath + SN + "\\" + RandomFileName + ".jpg";
                ScreenCapture.ScreenCapture.CaptureWindowToFile(pnlMainDisplay.Handle.ToInt32(), SaveFilePath, new System.Drawing.Imaging.ImageFormat(new System.Guid()));
                // The point count comes from the dongle, and the raw, average and max arrays must
                // hold at least that many values.
                uint PointAmount = DongleParameter.TSA.Return_Point_Amount(curTSADongle);
                // Each active series among raw, flag 3 and flag 4 is written to its own _data,
                // _ave or _max text file, one value per line followed by a comma.
                if (SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw])
                {
                    StreamWriter Sw = new StreamWriter(SystemFolder.FoldersOperation.HardcopyFolderPath + SN + "\\" + RandomFileName + "_data.txt");
                    for (int i = 0; i < PointAmount; i++)
                    {
                        Sw.WriteLine(dblRawData[i].ToString() + ",");
                    }
                    Sw.Close();
                }
                if (SpectralAnalysisNormalSeriesActiveFlag[3])
                {
                    StreamWriter Sw = new StreamWriter(SystemFolder.FoldersOperation.HardcopyFolderPath + SN + "\\" + RandomFileName + "_ave.txt");
                    for (int i = 0; i < PointAmount; i++)
                    {
                        Sw.WriteLine(dblAverageData[i].ToString() + ",");
                    }
                    Sw.Close();
                }
                if (SpectralAnalysisNormalSeriesActiveFlag[4])
                {
                    StreamWriter Sw = new StreamWriter(SystemFolder.FoldersOperation.HardcopyFolderPath + SN + "\\" + RandomFileName + "_max.txt");
                    for (int i = 0; i < PointAmount; i++)
                    {
                        Sw.WriteLine(dblMaxData[i].ToString() + ",");
                    }
                    Sw.Close();
                }
                Display_Message(Constant.MessageText[0]);
            }
            else if (
                Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[0] ||
                Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[1] ||
                Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[3] ||
                Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[4] ||
                Convert.ToString(((Button)sender).Tag) == AllButtons.SystemButtonsDescription[5]
                )
            {
                // These Tags only open their second-function panel; they do not change the dongle.
                Display_Second_Function_Panel(sender);
            }
        }

        /// <summary>
        /// Handles auxiliary buttons by their Text rather than their Tag, turning chart series on
        /// or off and switching off the ones that cannot show at the same time. Only the first
        /// group of buttons marks the chart for a display-area update at the end.
        /// </summary>
        private void btnAuxiliaryFuction_Click(object sender, EventArgs e)
        {
            bool HasResized = false;
            if (
                (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[0]) ||
                (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[1]) ||
                (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[2])
                )
            {
                // Overlay buttons 0 to 2 first switch off the waterfall on both charts, then
                // toggle chart series Tag plus 2, e.g. a Tag of 1 toggles series 3.
                Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Waterfall, false);
                tchWaterfallSpectralAnalysis.Series(0).Active = false;
                tchWaterfallSpectralAnalysis.SendToBack();
                HasResized = true;
                bool Switch = !tchSpectralAnalysis.Series(Convert.ToInt32(((Button)sender).Tag) + 2).Active;
                Set_Series_Active_And_Flag(Convert.ToInt32(((Button)sender).Tag) + 2, Switch);
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                {
                    // For VSA2017, switching off button 1 resets the average array and switching
                    // off button 2 resets the max array, so the next run starts over.
                    if (Switch == false)
                    {
                        if (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[1])
                        {
                            AverageDataArray_Initialize();
                        }
                        else if (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[2])
                        {
                            MaxDataArray_Initialize();
                        }
                    }
                }
            }
            else if (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[3])
            {
                // Density needs the limit, transparent and waterfall series off before its own
                // state is toggled from the chart's current state.
                Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent, false);
                Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent, false);
                Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent, false);
                Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Waterfall, false);
                tchWaterfallSpectralAnalysis.Series(0).Active = false;
                tchWaterfallSpectralAnalysis.SendToBack();
                bool Switch = !tchSpectralAnalysis.Series((int)SpectralAnalysisNormalSeries.Density).Active;
                if (Switch)
                {
                    // Turning density on forces both products' scan modes to Normal and refreshes
                    // the scan-mode and master-switch texts, which are the last two system
                    // buttons. It also resets the left axis and turns off scrolling and
                    // mouse-wheel scrolling.
                    curTSADongle.VSA2017Para.ScanMode = (byte)ScanMode.Normal;
                    curTSADongle.TSA2012Para.ScanMode = (byte)ScanMode.Normal;
                    btnSystem[btnSystem.GetUpperBound(0) - 1].Text = AllButtons.Return_Scan_Mode_Button_Text(curTSADongle);
                    btnSystem[btnSystem.GetUpperBound(0)].Text = AllButtons.Return_Master_Switch_Button_Text(curTSADongle);
                    Set_Spectral_Analysis_Left_Axis(tchSpectralAnalysis, curTSADongle);
                    tchSpectralAnalysis.Scroll.Enable = TeeChart.EChartScroll.pmNone;
                    tchSpectralAnalysis.Environment.MouseWheelScroll = false;
                }
                else
                {
                    // Turning density off gives back vertical scrolling and mouse-wheel scrolling.
                    tchSpectralAnalysis.Scroll.Enable = TeeChart.EChartScroll.pmVertical;
                    tchSpectralAnalysis.Environment.MouseWheelScroll = true;
                }
                // The density flag is set last, after the chart and scan settings match the new
                // state.
                Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Density, Switch);
            }
            else if (((Button)sender).Text == AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[4])
            {
                // Waterfall first switches off density, series 3 and 4, and the limit and
                // transparent series.
                Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Density, false);
                Set_Series_Active_And_Flag(3, false);
                Set_Series_Active_And_Flag(4, false);
                Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent, false);
                Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent, false);
                Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent, false);
                bool Switch = !tchSpectralAnalysis.Series((int)SpectralAnalysisNormalSeries.Waterfall).Active;
                if (Switch)
                {
                    // Turning the waterfall on forces Normal scan, hides the raw series and resets
                    // the average and max arrays. It also turns off scrolling and clears the
                    // waterfall series on the main chart.
                    curTSADongle.VSA2017Para.ScanMode = (byte)ScanMode.Normal;
                    curTSADongle.TSA2012Para.ScanMode = (byte)ScanMode.Normal;
                    btnSystem[btnSystem.GetUpperBound(0) - 1].Text = AllButtons.Return_Scan_Mode_Button_Text(curTSADongle);
                    btnSystem[btnSystem.GetUpperBound(0)].Text = AllButtons.Return_Master_Switch_Button_Text(curTSADongle);
                    Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw, false);
                    AverageDataArray_Initialize();
                    MaxDataArray_Initialize();
                    tchSpectralAnalysis.Scroll.Enable = TeeChart.EChartScroll.pmNone;
                    tchSpectralAnalysis.Environment.MouseWheelScroll = false;
                    tchSpectralAnalysis.Series((int)SpectralAnalysisNormalSeries.Waterfall).Clear();
                    // Waterfall parameters are set up from the waterfall chart's bottom-axis
                    // maximum.
                    SpectrumAnalyzer.Waterfall.WaterfallFunction.Waterfall_Parameter_Initialize(tchWaterfallSpectralAnalysis.Axis.Bottom.Maximum);
                    string[] TimeLabels = new string[9];
                    string MaxTimeLabel = string.Empty;
                    // Only VSA2017 supplies a sweep time; any other product passes 0 when the nine
                    // time labels are built.
                    ulong SweepTime = 0;
                    if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        SweepTime = VSA2017.Get_Sweep_Time(curTSADongle);                        
                    }
                    SpectrumAnalyzer.Waterfall.WaterfallFunction.Make_Left_Axis_Labels(SweepTime, ref TimeLabels, ref MaxTimeLabel);
                    tchWaterfallSpectralAnalysis.SubHeader.Text.Clear();
                    tchWaterfallSpectralAnalysis.SubHeader.Text.Add("Ref: " + MaxTimeLabel);
                    // The waterfall left axis is fixed at 0 to 80 in steps of 10. Label i is
                    // placed at i times the main chart's left-axis increment and copies that
                    // chart's label font size.
                    tchWaterfallSpectralAnalysis.Axis.Left.SetMinMax(0, 80);
                    tchWaterfallSpectralAnalysis.Axis.Left.Increment = 10;
                    tchWaterfallSpectralAnalysis.Axis.Left.Labels.Clear();
                    for (int i = 0; i < TimeLabels.Length; i++)
                    {
                        tchWaterfallSpectralAnalysis.Axis.Left.Labels.Add(i * tchSpectralAnalysis.Axis.Left.Increment, TimeLabels[i]);
                        tchWaterfallSpectralAnalysis.Axis.Left.Labels[tchWaterfallSpectralAnalysis.Axis.Left.Labels.Count() - 1].Font.Size = tchSpectralAnalysis.Axis.Left.Labels.Font.Size;
                    }
                    // The waterfall chart's series is cleared and shown, and the chart is raised
                    // above the spectrum chart.
                    tchWaterfallSpectralAnalysis.Series(0).Clear();
                    tchWaterfallSpectralAnalysis.Series(0).Active = true;
                    tchWaterfallSpectralAnalysis.BringToFront();
                }
                else
                {
                    // Turning the waterfall off restores the raw series, scrolling and the left
                    // axis, then hides the waterfall chart behind the spectrum chart.
                    Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw, true);
                    tchSpectralAnalysis.Scroll.Enable = TeeChart.EChartScroll.pmVertical;
                    tchSpectralAnalysis.Environment.MouseWheelScroll = true;
                    Set_Spectral_Analysis_Left_Axis(tchSpectralAnalysis, curTSADongle);
                    tchWaterfallSpectralAnalysis.Series(0).Active = false;
                    tchWaterfallSpectralAnalysis.SendToBack();
                }
                // The waterfall flag is set last, after both charts reflect the new state.
                Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Waterfall, Switch);
            }
            // Only overlay buttons 0 to 2 reach this update; the density and waterfall branches do
            // not.
            if (HasResized)
            {
                Update_Spectral_Analysis_TeeChart_Display_Area();
            }
        }
    }
}
