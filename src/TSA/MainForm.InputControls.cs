/*
 * Manages the main form's on-screen editors for second-function buttons: a shared text box with
 * its unit label, and a shared combo box. A clicked button's Tag, a SecondFunctionButtonInfo, is
 * copied onto the editor's Tag. Its ButtonFunction decides whether the text box or the combo box
 * is laid over the lower half of that button. For a text box, the button caption is split into
 * number and unit using the Tag's unit family. For a combo box, the item list is rebuilt from the
 * button ID and then selected from the current dongle or analysis setting, so list order must
 * match those stored indexes. Get_Virtual_Key_Code maps keypad captions to Windows key codes, with
 * int.MaxValue meaning no match.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;
using Common;

namespace TSA
{
    public partial class MainForm  : Form
    {                                                                             
        /// <summary>
        /// Rebuilds the second-function panel for the button that raised the event; sender must be
        /// a Button, or the casts throw InvalidCastException.
        /// </summary>
        private void Display_Second_Function_Panel(object sender)
        {
            // Everything is hidden first, so that no editor left over from the previous panel
            // stays drawn on top of the new button layout.
            Set_All_SecondFunctionButtons_Invisible();
            Set_Input_Controls_Invisible();
            // The clicked button's caption is kept in the panel Tag, and that stored value, not
            // the sender, is what picks the buttons to show.
            pnlSecondFunctionButtons.Tag = ((Button)sender).Text;
            lblCornerUnit.Text = ((Button)sender).Text;
            // The scroll-button state is worked out after the panel content is updated, because it
            // depends on the buttons just laid out.
            Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));
            Set_ScrollButton_EnableStatus(btnSecondFunction, ref btnVerticalScroll);
            // Scrolling restarts at the top for every newly opened panel, and the buttons are
            // placed for index 0.
            VerticalScrollButtonIndex = 0;
            Relocate_SecondFunction_Button(VerticalScrollButtonIndex);
        }

        /// <summary>
        /// Hides all three editor controls. Display_Second_Function_Panel calls it so a stale
        /// editor never shows over a rebuilt panel.
        /// </summary>
        private void Set_Input_Controls_Invisible()
        {
            txtInput.Visible = false;
            lblInputUnit.Visible = false;
            cboInput.Visible = false;           
        }

        /// <summary>
        /// Maps a keypad button caption to a Keys value by comparing it against the configured
        /// descriptions. Indexes 0 to 9 give the digit keys; the Dot and Minus entries, then 12 to
        /// 17, follow; the fifth Enter description gives Return. The first matching branch wins, so
        /// if two descriptions were equal, the earlier index decides.
        /// </summary>
        private int Get_Virtual_Key_Code(String KeyString)
        {
            //0x30 is 0 key, 0x39 is 9 key, therefore it can easily return key code of number
            if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[0])
                return Convert.ToInt32(Keys.D0);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[1])
                return Convert.ToInt32(Keys.D1);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[2])
                return Convert.ToInt32(Keys.D2);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[3])
                return Convert.ToInt32(Keys.D3);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[4])
                return Convert.ToInt32(Keys.D4);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[5])
                return Convert.ToInt32(Keys.D5);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[6])
                return Convert.ToInt32(Keys.D6);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[7])
                return Convert.ToInt32(Keys.D7);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[8])
                return Convert.ToInt32(Keys.D8);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[9])
                return Convert.ToInt32(Keys.D9);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot])
            {
                // The Dot entry is checked for its actual character, so a decimal comma gives
                // Oemcomma. Any other symbol matches this branch but returns no code here, and
                // falls through to int.MaxValue.
                if (CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot] == ".")
                    return Convert.ToInt32(Keys.OemPeriod);
                else if (CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot] == ",")
                    return Convert.ToInt32(Keys.Oemcomma);
            }
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus])
            {
                // Only a literal "-" gives OemMinus; any other Minus description falls through to
                // int.MaxValue.
                if (CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus] == "-")
                    return Convert.ToInt32(Keys.OemMinus);
            }
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[12])
                return Convert.ToInt32(Keys.Escape);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[13])
                return Convert.ToInt32(Keys.Back);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[14])
                return Convert.ToInt32(Keys.Up);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[15])
                return Convert.ToInt32(Keys.Down);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[16])
                return Convert.ToInt32(Keys.Left);
            else if (KeyString == CustomizeButtons.AllButtons.KeyButtonsDescription[17])
                return Convert.ToInt32(Keys.Right);
            else if (KeyString == CustomizeButtons.AllButtons.EnterButtonsDescription[4])
                return Convert.ToInt32(Keys.Return);     
            // int.MaxValue is the "no key" result: for an unknown caption, or for Dot or Minus
            // descriptions that are not a recognised character.
            return int.MaxValue;
        }

        /// <summary>
        /// Places the shared editor over the lower half of _ParentButton, inset by the 3-D border
        /// on both sides. Its Function picks the text box with unit label, or the combo box. Any
        /// other Function value leaves all controls untouched.
        /// </summary>
        private void Locate_Input_Controls(Button _ParentButton, CustomizeButtons.SecondFunctionButtonInfo.Function _TypeOfButton)
        {
            int _CboHeight = cboInput.Height;
            // The border size is taken for a Fixed3D border, and both editors are narrowed by it
            // on the left and the right so they stay inside the button face.
            Size _BorderSize = Return_Border_Size(BorderStyle.Fixed3D);       

            if (_TypeOfButton == CustomizeButtons.SecondFunctionButtonInfo.Function.TextBox)
            {
                lblInputUnit.Refresh();
                // The label is refreshed and sized first, because the text box width below is
                // whatever remains after the label's preferred width.
                lblInputUnit.Size = new Size(lblInputUnit.PreferredWidth, txtInput.PreferredHeight);
                // Worked example: a 120-pixel button, a 2-pixel border and a 30-pixel unit label
                // give a text box width of 120 - 4 - 30 = 86.
                txtInput.Size = new Size(_ParentButton.Size.Width - (2 * _BorderSize.Width) - lblInputUnit.Size.Width, 0);
                // The top edge sits at the button's vertical midpoint, so the upper half of the
                // button stays visible above the editor.
                txtInput.Location = new Point(_ParentButton.Location.X + _BorderSize.Width, _ParentButton.Location.Y + (_ParentButton.Size.Height / 2)); 
                // The label starts where the text box ends and is centred on it vertically. The
                // offset is half the height difference, e.g. (24 - 16) / 2 = 4 pixels.
                lblInputUnit.Location = new Point(txtInput.Location.X + txtInput.Size.Width, txtInput.Location.Y + ((txtInput.Height - lblInputUnit.Height) / 2));
                txtInput.Visible = true;
                lblInputUnit.Visible = true;
                txtInput.BringToFront();
                lblInputUnit.BringToFront();
            }
            else if (_TypeOfButton == CustomizeButtons.SecondFunctionButtonInfo.Function.ComboBox)
            {
                // The combo box has no unit label, so it takes the full inner width of the button,
                // e.g. 120 - 2 * 2 = 116 pixels.
                cboInput.Size = new Size(_ParentButton.Size.Width - (2 * _BorderSize.Width), 0);
                cboInput.Location = new Point(_ParentButton.Location.X + _BorderSize.Width, _ParentButton.Location.Y + (_ParentButton.Size.Height / 2)); 
                cboInput.Visible = true;
                cboInput.BringToFront();              
            }           
        }

        /// <summary>
        /// Splits a two-line button caption into a number and a unit. The text before the first
        /// Environment.NewLine is skipped, and the rest is searched for a unit of the given family.
        /// The caption must contain a line break, or IndexOf gives -1 and Substring throws. If no
        /// unit matches, both ref arguments keep the values the caller passed in.
        /// </summary>
        private void Return_Value_And_Unit(String _Text, CustomizeButtons.SecondFunctionButtonInfo.Unit _TypeOfUnit, ref String _Number, ref String _Unit)
        {
            // For a unit type not tested below, the final else hands back the whole second line as
            // the number and leaves _Unit unchanged.
            String InputDescription = _Text.Substring(0, _Text.IndexOf(Environment.NewLine));
            String NumberWithUnit = _Text.Substring(_Text.IndexOf(Environment.NewLine) + Environment.NewLine.Length);
            
            if (_TypeOfUnit == CustomizeButtons.SecondFunctionButtonInfo.Unit.Frequency)
            {
                // Units are tested in array order with Contains rather than EndsWith. A short unit
                // that is a substring of a longer one matches first if it comes earlier in the
                // array.
                for (int i = Unit.UnitConversion.FrequencyUnit.GetLowerBound(0); i < Unit.UnitConversion.FrequencyUnit.Length; i++)
                {
                    if (NumberWithUnit.Contains(Unit.UnitConversion.FrequencyUnit[i]))
                    {
                        _Unit = Unit.UnitConversion.FrequencyUnit[i];
                        // The unit is assumed to trail the number. Example: with a unit "MHz" in
                        // the array, "433.92MHz" gives Number "433.92" by dropping the last three
                        // characters.
                        _Number = NumberWithUnit.Substring(0, NumberWithUnit.Length - _Unit.Length);
                        break;
                    }
                }
            }
            else if (_TypeOfUnit == CustomizeButtons.SecondFunctionButtonInfo.Unit.Time)
            {
                // This loop has no break, so every matching TimeUnit entry overwrites the result,
                // and the last match in array order is what is returned.
                for (int i = Unit.UnitConversion.TimeUnit.GetLowerBound(0); i < Unit.UnitConversion.TimeUnit.Length; i++)
                {
                    if (NumberWithUnit.Contains(Unit.UnitConversion.TimeUnit[i]))
                    {
                        _Unit = Unit.UnitConversion.TimeUnit[i];
                        _Number = NumberWithUnit.Substring(0, NumberWithUnit.Length - _Unit.Length);
                    }
                }                
            }
            else if (_TypeOfUnit == CustomizeButtons.SecondFunctionButtonInfo.Unit.AntennaFactor)
            {
                // Same first-match-wins scan as the frequency branch, here over the antenna factor
                // units.
                for (int i = Unit.UnitConversion.AntennaFactorUnit.GetLowerBound(0); i < Unit.UnitConversion.AntennaFactorUnit.Length; i++)
                {
                    if (NumberWithUnit.Contains(Unit.UnitConversion.AntennaFactorUnit[i]))
                    {
                        _Unit = Unit.UnitConversion.AntennaFactorUnit[i];
                        _Number = NumberWithUnit.Substring(0, NumberWithUnit.Length - _Unit.Length);
                        break;
                    }
                }                
            }
            else if (_TypeOfUnit == CustomizeButtons.SecondFunctionButtonInfo.Unit.AntennaGain)
            {
                for (int i = Unit.UnitConversion.AntennaGainUnit.GetLowerBound(0); i < Unit.UnitConversion.AntennaGainUnit.Length; i++)
                {
                    if (NumberWithUnit.Contains(Unit.UnitConversion.AntennaGainUnit[i]))
                    {
                        _Unit = Unit.UnitConversion.AntennaGainUnit[i];
                        _Number = NumberWithUnit.Substring(0, NumberWithUnit.Length - _Unit.Length);
                        break;
                    }
                }                 
            }
            else if (_TypeOfUnit == CustomizeButtons.SecondFunctionButtonInfo.Unit.Gain)
            {
                // Same scan over the gain units. As in every branch, the number is whatever
                // precedes the matched unit's length at the end of the line.
                for (int i = Unit.UnitConversion.GainUnit.GetLowerBound(0); i < Unit.UnitConversion.GainUnit.Length; i++)
                {
                    if (NumberWithUnit.Contains(Unit.UnitConversion.GainUnit[i]))
                    {
                        _Unit = Unit.UnitConversion.GainUnit[i];
                        _Number = NumberWithUnit.Substring(0, NumberWithUnit.Length - _Unit.Length);
                        break;
                    }
                }                
            }
            else
                _Number = NumberWithUnit;
        }

        /// <summary>
        /// Fills the shared text box and unit label from a button caption.
        /// </summary>
        private void Set_InputTextBox_Content(String _Text, CustomizeButtons.SecondFunctionButtonInfo.Unit _TypeOfUnit)
        {
            // Starting from empty strings means that a caption with no recognised unit leaves the
            // unit label blank, instead of showing the previous editor's unit.
            String Number = String.Empty;
            String Unit = String.Empty;

            Return_Value_And_Unit(_Text, _TypeOfUnit, ref Number, ref Unit);
            txtInput.Text = Number;
            lblInputUnit.Text = Unit;
        }

        /// <summary>
        /// Opens the text-box editor over a second-function button. The button's Tag must be a
        /// SecondFunctionButtonInfo, because its InputUnit drives the caption split and its
        /// ButtonFunction drives placement.
        /// </summary>
        private void Open_Input_TextBox(Button _senderButton)
        {
            // The button's info object travels with the text box, so whoever reads txtInput later
            // can tell which function is being edited without holding the button.
            txtInput.Tag = _senderButton.Tag;
            Set_InputTextBox_Content(_senderButton.Text, ((CustomizeButtons.SecondFunctionButtonInfo)_senderButton.Tag).InputUnit);
            Locate_Input_Controls(_senderButton, ((CustomizeButtons.SecondFunctionButtonInfo)_senderButton.Tag).ButtonFunction);
            // Focus is set only after the controls are placed and made visible, so the caret ends
            // up in the text box shown over the button.
            txtInput.Focus();
            //when txtInput get focus, will automatically select all content of txtInput, therefore need to update selection to make cursor appear at the end of txtInput
            txtInput.Select(txtInput.Text.Length, 0);           
        }

        /// <summary>
        /// Rebuilds the combo box item list for a second-function button ID. IDs are tested in
        /// order and the first match fills the list; an unmatched ID leaves the list empty. Item
        /// order matters, because Open_Input_ComboBox later selects by index from stored
        /// parameters.
        /// </summary>
        private void Make_Input_ComboBox(int _ButtonID)
        {
            // Clearing first keeps items from a previous button out of this list and drops the old
            // selection.
            cboInput.Items.Clear();
            if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012ResolutionBandWidthSecondFunctionButtons[0].ID)
            {
                for (int i = DongleParameter.TSA2012.ResolutionBandWidth.GetLowerBound(0); i < DongleParameter.TSA2012.ResolutionBandWidth.Length; i++)
                    cboInput.Items.Add(DongleParameter.TSA2012.ResolutionBandWidth[i]);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[0].ID)
            {
                // Amplitudes are shown with at most two decimals and no trailing zeros, e.g. 3.456
                // becomes "3.46" and 5.0 becomes "5".
                for (int i = 0; i < DongleParameter.TSA2012.AmplitudeArray.Count; i++)
                    cboInput.Items.Add(DongleParameter.TSA2012.AmplitudeArray[i].ToString("0.##"));                
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons[0].ID)
            {
                for (int i = DongleParameter.TSA2012.SweepTime.GetLowerBound(0); i < DongleParameter.TSA2012.SweepTime.Length; i++)
                    cboInput.Items.Add(DongleParameter.TSA2012.SweepTime[i]);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[1].ID)
            {
                //get available serial ports ex: com1, com4
                String[] SerialPortName = SerialPort.GetPortNames();
                // When the machine reports no serial ports the list stays empty, and no port can
                // be chosen from it.
                if (SerialPortName != null && SerialPortName.Length != 0)
                {
                    for (int i = SerialPortName.GetLowerBound(0); i < SerialPortName.GetLength(0); i++)
                        cboInput.Items.Add(SerialPortName[i]);
                }
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[1].ID || _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[1].ID)
            {
                // The TSA2012 and VSA2017 amplitude-unit buttons share one list of unit names, and
                // each selects its own stored unit index.
                for (int i = Unit.UnitConversion.AmplitudeUnit.GetLowerBound(0); i < Unit.UnitConversion.AmplitudeUnit.Length; i++)
                    cboInput.Items.Add(Unit.UnitConversion.AmplitudeUnit[i]);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[1].ID ||_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[2].ID ||
                     _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[4].ID || _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[5].ID ||
                     _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[7].ID || _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[8].ID ||
                     _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[10].ID ||_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[11].ID)
            {
                // Eight delta-marker buttons share the list of marker names, so a delta marker's
                // start or end index is a position in MarkerOfSpectrumAnalyzer.
                for (int i = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer.GetLowerBound(0); i < SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer.Length; i++)
                    cboInput.Items.Add(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[i].Name);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons[1].ID)
            {
                String ItemUnit;

                // VBW is a two-dimensional table: the row is chosen by the dongle's current
                // VBWIndex and the columns are listed. Each value is shown in the unit
                // ReturnPerfertUnit picks for it, with that unit's text appended.
                for (int i = DongleParameter.VSA2017.VBW.GetLowerBound(1); i < DongleParameter.VSA2017.VBW.GetLength(1); i++)
                {
                    // Each value picks its own unit, so items in one list can carry different unit
                    // suffixes.
                    ItemUnit = Unit.UnitConversion.ReturnPerfertUnit(CustomizeButtons.SecondFunctionButtonInfo.Unit.Frequency, DongleParameter.VSA2017.VBW[curTSADongle.VSA2017Para.VBWIndex, i]);
                    cboInput.Items.Add(Unit.UnitConversion.ReturnValueWithUnit(Convert.ToUInt64(DongleParameter.VSA2017.VBW[curTSADongle.VSA2017Para.VBWIndex, i]), ItemUnit) + ItemUnit);
                }
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons[1].ID)
            {
                String ItemUnit;

                // Same per-value unit formatting as the VBW list, over the one-dimensional PLL RBW
                // table.
                for (int i = DongleParameter.VSA2017.PLLRBW.GetLowerBound(0); i < DongleParameter.VSA2017.PLLRBW.Length; i++)
                {
                    ItemUnit = Unit.UnitConversion.ReturnPerfertUnit(CustomizeButtons.SecondFunctionButtonInfo.Unit.Frequency, DongleParameter.VSA2017.PLLRBW[i]);
                    cboInput.Items.Add(Unit.UnitConversion.ReturnValueWithUnit(Convert.ToUInt64(DongleParameter.VSA2017.PLLRBW[i]), ItemUnit) + ItemUnit);
                }
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons[1].ID)
            {
                String ItemUnit;

                for (int i = DongleParameter.VSA2017.FFTRBW.GetLowerBound(0); i < DongleParameter.VSA2017.FFTRBW.Length; i++)
                {
                    ItemUnit = Unit.UnitConversion.ReturnPerfertUnit(CustomizeButtons.SecondFunctionButtonInfo.Unit.Frequency, DongleParameter.VSA2017.FFTRBW[i]);
                    // Unlike the VBW and PLL lists, the FFT RBW value is passed to
                    // ReturnValueWithUnit without a UInt64 conversion.
                    cboInput.Items.Add(Unit.UnitConversion.ReturnValueWithUnit(DongleParameter.VSA2017.FFTRBW[i], ItemUnit) + ItemUnit);
                }
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[0].ID)
            {
                // Items are the enum values themselves, listed in declaration order, so a chart
                // index maps directly to a list position.
                Array DigitalDemodulationChartTypes = Enum.GetValues(typeof(Constant.DigitalDemodulationChartType));

                for (int i = 0; i < DigitalDemodulationChartTypes.Length; i++)
                    cboInput.Items.Add(DigitalDemodulationChartTypes.GetValue(i));
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[0].ID)
            {
                Array AnalogDemodulationChartTypes = Enum.GetValues(typeof(Constant.AnalogDemodulationChartType));

                for (int i = 0; i < AnalogDemodulationChartTypes.Length; i++)
                    cboInput.Items.Add(AnalogDemodulationChartTypes.GetValue(i));
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[0].ID)
            {
                // The axis list follows the current demodulation mode. AM, PM and FM give the
                // analog chart types, the listed PSK and MSK modes give the digital ones, and any
                // other mode leaves the list empty.
                if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM) ||
                    curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM) ||
                    curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                {
                    Array AnalogDemodulationChartTypes = Enum.GetValues(typeof(Constant.AnalogDemodulationChartType));

                    for (int i = 0; i < AnalogDemodulationChartTypes.Length; i++)
                        cboInput.Items.Add(AnalogDemodulationChartTypes.GetValue(i));
                }
                else if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK) ||
                         curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK) ||
                         curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK) ||
                         curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK) ||
                         curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
                {
                    Array DigitalDemodulationChartTypes = Enum.GetValues(typeof(Constant.DigitalDemodulationChartType));

                    for (int i = 0; i < DigitalDemodulationChartTypes.Length; i++)
                        cboInput.Items.Add(DigitalDemodulationChartTypes.GetValue(i));
                }
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons[0].ID)
            {
                // The IQ mode descriptions are added as one range, so their array order defines
                // the indexes compared with ExternalIQ.
                cboInput.Items.AddRange(DongleParameter.VSA2017.IQModeDescription);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons[1].ID)
            {
                cboInput.Items.AddRange(DongleParameter.VSA2017.Get_Lowpass_Filter_Bandwidth_Array());
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ClockSelectionSecondFunctionButtons[0].ID)
            {              
                // The byte counter runs inclusively between the two limits, e.g. limits 1 and 4
                // give four descriptions, for divider settings 1 to 4.
                for (byte i = DongleParameter.VSA2017.XTALDividerValue[0]; i <= DongleParameter.VSA2017.XTALDividerValue[1]; i++)
                    cboInput.Items.Add(DongleParameter.VSA2017.Get_XTAL_Divider_Setting_Description(i));
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[1].ID ||
                     _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfTSA2012SecondFunctionButtons[0].ID)
            {
                // One list of density descriptions serves the VSA2017 and TSA2012 general-settings
                // buttons.
                cboInput.Items.AddRange(SpectrumAnalyzer.Density.DensityFunction.DensityDescription);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[0].ID)
            {
                foreach (SpectrumAnalyzer.Marker.MarkerInfo _MarkerInfo in SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer)
                    cboInput.Items.Add(_MarkerInfo.Name);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[2].ID ||
                     _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons[1].ID || 
                     _ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[1].ID)
            {
                cboInput.Items.AddRange(SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[4].ID)
            {
                cboInput.Items.AddRange(SpectrumAnalyzer.Marker.MarkFunction.MarkerAutomaticTrackingFunctionDescription);
            }
            else if (_ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[2].ID)
            {
                // Channel numbers are added as int items in collection order; Open_Input_ComboBox
                // finds the selected one by scanning the same collection.
                foreach (int _Channel in SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelNumber)
                    cboInput.Items.Add(_Channel);
            }
        }

        /// <summary>
        /// Opens the combo-box editor over a second-function button, fills its list and preselects
        /// the current setting. The list must be built before any SelectedIndex is set, since an
        /// index outside the item count throws ArgumentOutOfRangeException. Setting SelectedIndex
        /// also raises the combo box's SelectedIndexChanged event.
        /// </summary>
        private void Open_Input_ComboBox(Button _senderButton)
        {
            // As with the text box, the button's info object is kept on the combo box so the
            // function being edited is known later.
            cboInput.Tag = _senderButton.Tag;
            Locate_Input_Controls(_senderButton, ((CustomizeButtons.SecondFunctionButtonInfo)_senderButton.Tag).ButtonFunction);
            int ButtonID = ((CustomizeButtons.SecondFunctionButtonInfo)_senderButton.Tag).ID;
           
            // The ID is tested in the same style as in Make_Input_ComboBox, and each branch
            // assumes that its stored value is a position in the list just built.
            Make_Input_ComboBox(ButtonID);
            // TSA2012 bandwidth, amplitude and sweep-time settings are stored as list positions
            // and cast straight to SelectedIndex.
            if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012ResolutionBandWidthSecondFunctionButtons[0].ID)               
                cboInput.SelectedIndex = (int)curTSADongle.TSA2012Para.ResolutionBandWidth;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = curTSADongle.TSA2012Para.Amplitude;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = (int)curTSADongle.TSA2012Para.SweepTime;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[1].ID)
            {
                //set comboBox index to show description of current com port
                int com_index = Get_this_SerialPort_Name_Index(serialPort.PortName);

                // -1 means the open port name was not found in the list, and the selection is then
                // left as it is after the rebuild.
                if (com_index != -1)
                    cboInput.SelectedIndex = com_index;
            }
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = curTSADongle.TSA2012Para.AmplitudeUnitIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = curTSADongle.VSA2017Para.AmplitudeUnitIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].StartMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[2].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].EndMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[4].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].StartMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[5].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].EndMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[7].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].StartMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[8].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].EndMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[10].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].StartMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[11].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].EndMarkerIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = curTSADongle.VSA2017Para.RBWIndexOfPLL;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = Convert.ToInt32(curTSADongle.VSA2017Para.RBWWindowParameterOfFFT) - 1;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = curTSADongle.VSA2017Para.ptlVBWTableIndex - DongleParameter.VSA2017.VBWTableIndexOffset;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[0].ID ||
                     ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[0].ID ||
                     ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = Convert.ToInt32(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);            
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = Convert.ToInt32(curTSADongle.VSA2017Para.ExternalIQ);
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = Convert.ToInt32(curTSADongle.VSA2017Para.ptlMax2112LowpassFilterRegister - DongleParameter.VSA2017.Max2112LPFMinValue);
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ClockSelectionSecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = DongleParameter.VSA2017.Get_XTAL_Divider_Setting_Index(curTSADongle);
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = curTSADongle.VSA2017Para.DensityEscapeFactorCoefficientIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfTSA2012SecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = curTSADongle.TSA2012Para.DensityEscapeFactorCoefficientIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[0].ID)
                cboInput.SelectedIndex = CurrentMarksIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[2].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[4].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[1].ID)
                cboInput.SelectedIndex = SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.SeriesIndex;
            else if (ButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[2].ID)
            {
                // Channel power stores a channel number, not a position, so the matching item is
                // found by a linear scan. Example: numbers {1, 2, 5} with channel 5 give index 2;
                // with no match the selection is not changed.
                int index = 0;
                foreach (int _Channel in SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelNumber)
                {
                    if (_Channel == SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.ChannelNumber)
                    {
                        cboInput.SelectedIndex = index;
                        break;
                    }
                    index++; 
                }
            }                   
            // Focus goes to the combo box last, after its items and selection are in place.
            cboInput.Focus();
        }               
    }
}
