/*
 * Handles three kinds of input on the main form: choices in the shared input combo box, turns of
 * the knob, and the background search for connected dongles. A combo selection writes into
 * curTSADongle's TSA2012 or VSA2017 settings or into marker and measurement state, then raises
 * flags that drive a fixed sequence of UI refresh and command sending. Knob drags become step
 * counts for the input text box. A background thread polls for device changes, rebuilds TSADongle
 * to match USBDongle on the UI thread, and refreshes the serial-number combo box; Switch_Dongle
 * stops and reruns a dongle with given settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.Threading;




namespace TSA
{
    public partial class MainForm : Form
    {
        #region Combobox Function
        /// <summary>
        /// The SecondFunctionButtonInfo in the box's Tag picks the setting to edit, and each branch
        /// only sets flags. Most branches act only when bInputComboBoxClicked is set, so a
        /// SelectedIndex change not preceded by a Click is ignored there. The TSA2012 RBW,
        /// amplitude and sweep-time branches skip that check and compare with the stored value
        /// instead.
        /// </summary>
        private void cboInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            // bHidden hides the input controls, bUpdate redraws the second-function panel,
            // bUpdateChart redraws the spectrum chart and bSend pushes curTSADongle to the dongle;
            // each is acted on once, after the branch chain.
            bool bHidden = false, bUpdate = false, bUpdateChart = false, bSend = false;

            // The casts require the sender to be a ComboBox whose Tag holds a
            // SecondFunctionButtonInfo; anything else throws before any branch runs.
            int nID = ((CustomizeButtons.SecondFunctionButtonInfo)((ComboBox)sender).Tag).ID;
            if (nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012ResolutionBandWidthSecondFunctionButtons[0].ID)
            {
                // Because of this comparison, reselecting the current item changes nothing and
                // sends no command.
                if (curTSADongle.TSA2012Para.ResolutionBandWidth != ((ComboBox)sender).SelectedIndex)
                {
                    // The combo index is stored as the RBW setting itself, so the item order has
                    // to match the parameter's encoding.
                    curTSADongle.TSA2012Para.ResolutionBandWidth = (UInt32)((ComboBox)sender).SelectedIndex;
                    bUpdate = true;
                    bSend = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[0].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[1].ID)
            {
                if (nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[0].ID)
                {
                    if (curTSADongle.TSA2012Para.Amplitude != ((ComboBox)sender).SelectedIndex)
                    {
                        curTSADongle.TSA2012Para.Amplitude = ((ComboBox)sender).SelectedIndex;
                        bUpdate = true;
                        bSend = true;
                    }
                }
                else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[1].ID)
                {
                    if (curTSADongle.TSA2012Para.AmplitudeUnitIndex != ((ComboBox)sender).SelectedIndex)
                    {
                        curTSADongle.TSA2012Para.AmplitudeUnitIndex = ((ComboBox)sender).SelectedIndex;
                        // For serials that are not TSA2012, the new unit index is stored but the
                        // amplitude list is not rebuilt and nothing is sent.
                        if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
                        {//TSA2012
                            // The amplitude array is rebuilt for the new unit first, so
                            // Adjust_Amplitude_Index then reconciles the stored amplitude index
                            // with the new array.
                            DongleParameter.TSA2012.AmplitudeArray = DongleParameter.TSA2012.Make_Amplitude_Array(curTSADongle, DongleParameter.TSA2012.FrequencyBand);
                            DongleParameter.TSA2012.Adjust_Amplitude_Index(ref curTSADongle);
                            bUpdate = true;
                            bSend = true;
                        }
                    }
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    if (curTSADongle.VSA2017Para.AmplitudeUnitIndex != ((ComboBox)sender).SelectedIndex)
                    {
                        curTSADongle.VSA2017Para.AmplitudeUnitIndex = ((ComboBox)sender).SelectedIndex;
                        // The unit index and antenna factor give an additive value used by the
                        // left axis, which is redrawn here; bSend stays false, so this change is
                        // not sent to the dongle.
                        curTSADongle.VSA2017Para.AdditionalValueForUnit = Unit.UnitConversion.Amplitude_Unit_Conversion(curTSADongle.VSA2017Para.AmplitudeUnitIndex, curTSADongle.VSA2017Para.AntennaFactor);
                        Set_Spectral_Analysis_Left_Axis(tchSpectralAnalysis, curTSADongle);
                        bHidden = true;
                        bUpdate = true;
                    }
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    if (curTSADongle.VSA2017Para.RBWIndexOfPLL != ((ComboBox)sender).SelectedIndex)
                    {
                        curTSADongle.VSA2017Para.RBWIndexOfPLL = ((ComboBox)sender).SelectedIndex;
                        // Set_VBW runs after Set_PLL_RBW, so it works from the newly chosen RBW.
                        DongleParameter.VSA2017.Set_PLL_RBW(ref curTSADongle, curTSADongle.VSA2017Para.RBWIndexOfPLL);
                        DongleParameter.VSA2017.Set_VBW(ref curTSADongle);
                        bHidden = true;
                        bUpdate = true;
                        bSend = true;
                    }
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // The window parameter is one-based while the combo index is zero-based: item
                    // 0 means parameter 1 and item 3 means parameter 4.
                    if (Convert.ToInt32(curTSADongle.VSA2017Para.RBWWindowParameterOfFFT) != ((ComboBox)sender).SelectedIndex + 1)
                    {
                        curTSADongle.VSA2017Para.RBWWindowParameterOfFFT = ((ComboBox)sender).SelectedIndex + 1;
                        // Make_FFT_FIR returns the RBW kept in dblRBW.
                        // Set_Parameter_from_Frequency then recomputes the frequency-dependent
                        // settings for the frequency type returned by
                        // Return_Updated_Frequency_Type.
                        dblRBW = DSP.VSA2017.Make_FFT_FIR(curTSADongle.VSA2017Para.RBWWindowParameterOfFFT);
                        DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref curTSADongle, DongleParameter.VSA2017.Return_Updated_Frequency_Type(curTSADongle));
                        bHidden = true;
                        bUpdate = true;
                        bSend = true;
                    }
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // VBW table entries start at VBWTableIndexOffset, so item 0 selects entry
                    // VBWTableIndexOffset. Convert.ToByte throws OverflowException if the sum
                    // passes 255.
                    if (curTSADongle.VSA2017Para.ptlVBWTableIndex != ((ComboBox)sender).SelectedIndex + DongleParameter.VSA2017.VBWTableIndexOffset)
                    {
                        DongleParameter.VSA2017.Set_VBW(ref curTSADongle, Convert.ToByte(((ComboBox)sender).SelectedIndex + DongleParameter.VSA2017.VBWTableIndexOffset));
                        bHidden = true;
                        bUpdate = true;
                        bSend = true;
                    }
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons[0].ID)
            {
                if (curTSADongle.TSA2012Para.SweepTime != ((ComboBox)sender).SelectedIndex)
                {
                    curTSADongle.TSA2012Para.SweepTime = (UInt32)((ComboBox)sender).SelectedIndex;
                    bUpdate = true;
                    bSend = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[1].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[2].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[4].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[5].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[7].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[8].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[10].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[11].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // Delta marker k is edited through button positions 3k+1 for its start and
                    // 3k+2 for its end. For example, positions 4 and 5 set the start and end of
                    // DeltaMarkerOfSpectrumAnalyzer[1]. The selected index is stored as the marker
                    // index itself.
                    if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[1].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].StartMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[2].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].EndMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[4].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].StartMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[5].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].EndMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[7].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].StartMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[8].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].EndMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[10].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].StartMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[11].ID)
                        SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].EndMarkerIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                    // Delta marker changes redraw the chart but send nothing to the dongle.
                    bUpdateChart = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // The combo text, not its index, is the port name. It is saved to a file
                    // before the port is changed, and in remote mode the dongle is also reset
                    // afterwards.
                    Write_SerialPort_Name_to_File(((ComboBox)sender).Text);
                    Change_SerialPort(((ComboBox)sender).Text, bRemote);
                    if (bRemote == true)
                    {
                        Reset_TSADongle();
                    }
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[0].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[0].ID || nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[0].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // Convert.ToByte throws OverflowException if nothing is selected (index -1).
                    curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation = Convert.ToByte(cboInput.SelectedIndex);
                    // While the demodulation mode is Null, only the chart index is stored; no
                    // series or chart is touched.
                    if (curTSADongle.VSA2017Para.DemodulationMode != Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null))
                    {
                        AxTeeChart.AxTChart demodulationChart = null ;
                        if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[0].ID)
                        {
                            demodulationChart = Get_Digital_Demodulation_Chart(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);
                        }
                        else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[0].ID)
                        {
                            demodulationChart = Get_Analog_Demodulation_Chart(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);
                        }
                        else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[0].ID)
                        {
                            // For the axis button, the chart family follows the current mode: AM,
                            // PM and FM use analog charts, while BPSK, QPSK, 8PSK, GMSK and MSK
                            // use digital ones. Any other mode leaves the chart null.
                            if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM) || curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM) || curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                            {
                                demodulationChart = Get_Analog_Demodulation_Chart(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);
                            }
                            else if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK) || curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK) || curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK) || curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK) || curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
                            {
                                demodulationChart = Get_Digital_Demodulation_Chart(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);
                            }
                        }
                        
                        // The flag is a one-bit mask of the chart index: index 0 gives 1 and index
                        // 3 gives 8. It must be set before Set_Demodulation_Series_Active applies
                        // it.
                        Set_Demodulation_Series_Active_Flag(Convert.ToUInt16(Math.Pow(2, curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation)));
                        Set_Demodulation_Series_Active();

                        // demodulationChart stays null when no chart matches the mode, and then nothing is
                        // brought to the front.
                        if (demodulationChart != null)
                        {
                            // The container is raised first and then the chart inside it, so the
                            // chart is on top at both levels.
                            demodulationChart.Parent.BringToFront();
                            demodulationChart.BringToFront();                            
                        }
                    }
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons[0].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // Item 0 selects internal IQ and resets the lowpass register to its default.
                    // Any other item selects external IQ and keeps the current lowpass register.
                    if (((ComboBox)sender).SelectedIndex == 0)
                    {
                        curTSADongle.VSA2017Para.ExternalIQ = false;
                        curTSADongle.VSA2017Para.ptlMax2112LowpassFilterRegister = DongleParameter.VSA2017.Max2112LPFDefaultValue;
                    }
                    else
                    {
                        curTSADongle.VSA2017Para.ExternalIQ = true;
                    }
                    // Set_IQ_Mode is called only after both fields are written, so it sees the
                    // final combination.
                    DongleParameter.VSA2017.Set_IQ_Mode(curTSADongle);
                    bHidden = true;
                    bUpdate = true;
                    bSend = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // The register value is the combo index offset by Max2112LPFMinValue, so item
                    // 0 writes the minimum value.
                    curTSADongle.VSA2017Para.ptlMax2112LowpassFilterRegister = Convert.ToByte(((ComboBox)sender).SelectedIndex + DongleParameter.VSA2017.Max2112LPFMinValue);
                    DongleParameter.VSA2017.Set_IQ_Mode(curTSADongle);
                    bHidden = true;
                    bUpdate = true;
                    bSend = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.ClockSelectionSecondFunctionButtons[0].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // The divider is the combo index plus XTALDividerValue[0] (item 0 gives
                    // XTALDividerValue[0]). Get_XTAL_Divider_Register_Value then turns that
                    // divider into the register value stored here.
                    curTSADongle.VSA2017Para.ptlMax2112XTALDividerRegister = DongleParameter.VSA2017.Get_XTAL_Divider_Register_Value(Convert.ToByte(((ComboBox)sender).SelectedIndex + DongleParameter.VSA2017.XTALDividerValue[0]));
                    bHidden = true;
                    bUpdate = true;
                    bSend = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // The coefficient index is stored and the panel refreshed; nothing is sent to
                    // the dongle.
                    curTSADongle.VSA2017Para.DensityEscapeFactorCoefficientIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfTSA2012SecondFunctionButtons[0].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // Same as the VSA2017 case: the index is stored for TSA2012 and nothing is
                    // sent.
                    curTSADongle.TSA2012Para.DensityEscapeFactorCoefficientIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[0].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // CurrentMarksIndex chooses which marker the series and tracking branches
                    // below edit, so it has to be set before them.
                    CurrentMarksIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[2].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // MarkerOfSpectrumAnalyzer is indexed by CurrentMarksIndex, which the
                    // marker-selection branch sets.
                    SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[4].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                    // Tracking function 0 redraws nothing; any other choice also redraws the
                    // chart.
                    bUpdateChart = (SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0) ? false : true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[1].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.SeriesIndex = ((ComboBox)sender).SelectedIndex;
                    bHidden = true;
                    bUpdate = true;
                }
            }
            else if (nID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[2].ID)
            {
                if (bInputComboBoxClicked == true)
                {
                    // The combo index selects an entry from the ChannelNumber table, and that
                    // value is stored, not the index.
                    SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.ChannelNumber = SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelNumber[((ComboBox)sender).SelectedIndex];
                    bHidden = true;
                    bUpdate = true;
                    // Control_ChannelPower's result decides the path: when it reports that a
                    // command is needed, the send runs and the chart is not redrawn here;
                    // otherwise the chart is redrawn directly.
                    bSend = Control_ChannelPower(tchSpectralAnalysis, ref curTSADongle);
                    bUpdateChart = !bSend;
                }
            }

            // The flags are handled in a fixed order: hide the input controls, refresh the panel
            // named by the panel's Tag, redraw the chart, then send the command.
            if (bHidden == true)
                Set_Input_Controls_Invisible();

            if (bUpdate == true)
                Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));

            if (bUpdateChart == true)
                Update_Spectral_Analysis_TeeChart_Display_Area();

            if (bSend == true)
            {
                Send_Command_Process(curTSADongle);
            }

            // Clearing the flag after every change means each guarded branch needs a new Click
            // before it acts again.
            bInputComboBoxClicked = false;
        }

        private void cboInput_Click(object sender, EventArgs e)
        {
            // Marks the next SelectedIndexChanged as coming from the user, which the guarded
            // branches above require.
            bInputComboBoxClicked = true;
        }
        #endregion Combobox Function


        #region Knob Control Function
        /// <summary>
        /// Records the knob value at the start of a drag, so the first ValueChanged measures from
        /// here.
        /// </summary>
        private void knbControl_MouseDown(object sender, MouseEventArgs e)
        {
            flgMouseDown = true;
            KnobControlOldValue = knbControl.Value;
        }

        private void knbControl_MouseUp(object sender, MouseEventArgs e)
        {
            flgMouseDown = false;
        }

        /// <summary>
        /// Turns knob movement during a drag into steps for the input text box. Each change is the
        /// current value minus the last recorded one, corrected when the pointer crosses the
        /// MaxValue/MinValue seam.
        /// </summary>
        private void knbControl_ValueChanged(object sender, DevComponents.Instrumentation.ValueChangedEventArgs e)
        {
            decimal dblChange = 0;
            bool bIncrease = false;

            if (flgMouseDown == true)
            {
                dblChange = knbControl.Value - KnobControlOldValue;
                if (e.OldValue > e.NewValue)
                {// Turning Counter Clockwise
                    // A drop larger than the way round through the seam counts as a clockwise
                    // wrap. With Min 0 and Max 100, going from 95 to 5 drops 90, more than 5+5=10,
                    // so the change -90 becomes +10 and counts as an increase.
                    if (e.OldValue - e.NewValue > (knbControl.MaxValue - e.OldValue) + (e.NewValue - knbControl.MinValue))
                    {
                        dblChange += knbControl.MaxValue;
                        bIncrease = true;
                    }
                    else
                        bIncrease = false;
                }
                else
                {// Turning Clockwise
                    if (e.NewValue - e.OldValue > (knbControl.MaxValue - e.NewValue) + (e.OldValue - knbControl.MinValue))
                    {
                        dblChange -= knbControl.MaxValue;
                        bIncrease = false;
                    }
                    else
                        bIncrease = true;
                }
                // Because the value is saved after every event, each step is measured from the
                // previous event, not from the start of the drag.
                KnobControlOldValue = knbControl.Value;

                if (dblChange != 0)
                {
                    // Steps are applied only while the input text box is shown. The size of the
                    // change is the step count, and bIncrease gives the direction.
                    if (txtInput.Visible == true)
                    {
                        txtInput.Focus();
                        Write_to_Input_TextBox(txtInput, bIncrease, Convert.ToInt32(Math.Abs(dblChange)));
                    }
                }
            }
        }
        #endregion Knob Control Function


        #region Dongle Capture Thread
        /// <summary>
        /// Clears USBDongle so the capture thread rebuilds it. A new thread is created only when
        /// none is alive, so repeated calls never run two loops. As a background thread it does not
        /// keep the process running.
        /// </summary>
        private void Start_Dongle_Capture_Thread()
        {
            USBDongle.Clear();
            bDongleCaptureThreadRunning = true;

            if (DongleCaptureThread == null || DongleCaptureThread.IsAlive == false)
            {
                DongleCaptureThread = new Thread(new ThreadStart(Run_Dongle_Capture_Thread));
                DongleCaptureThread.IsBackground = true;
                DongleCaptureThread.Start();
            }
        }

        private void Run_Dongle_Capture_Thread()
        {
            byte nRefreshHIDFlag = 0;
            do
            {
                // The result is a bit set: bit value 1 asks for a HID rescan, bit value 2 asks for
                // a serial-port rescan, and zero means nothing changed on this pass.
                nRefreshHIDFlag = DeviceManagement.USBDongle.Need_To_Recapture_Dongle(DeviceManagement.USBDongle.VendorID, DeviceManagement.USBDongle.ProductID, USBDongle);
                if (nRefreshHIDFlag != 0)
                {
                    int searchStartIndex = 0;
                    if ((nRefreshHIDFlag & Convert.ToByte(1)) != 0)
                    {
                        // HID dongles are searched with the first vendor/product pair, filling
                        // USBDongle from index 0.
                        DeviceManagement.HIDDevice.Catch_HID_Handle(DeviceManagement.USBDongle.VendorID[0], DeviceManagement.USBDongle.ProductID[0], USBDongle, searchStartIndex);
                    }

                    if ((nRefreshHIDFlag & Convert.ToByte(2)) != 0)
                    {
                        // Serial dongles are placed after the HID ones: the start index is the
                        // number of entries with the first VID/PID pair. For example, with two HID
                        // dongles the serial search starts at index 2.
                        searchStartIndex = System.Linq.Enumerable.Count(USBDongle, _usbDongle => _usbDongle.VID == DeviceManagement.USBDongle.VendorID[0] && _usbDongle.PID == DeviceManagement.USBDongle.ProductID[0]);
                        DeviceManagement.SerialDevice.Get_Virtual_SerialPort_Handle(DeviceManagement.USBDongle.VendorID[1], DeviceManagement.USBDongle.ProductID[1], USBDongle, searchStartIndex);
                    }
                    // TSADongle is changed on the UI thread, which reads it in its handlers; this
                    // thread waits for the change. The combo box refresh is then sent to the UI
                    // thread with BeginInvoke, which does not wait for it to finish.
                    Invoke(new MethodInvoker(() => Write_to_TSADongle(TSADongle, USBDongle)));

                    // The serial-number combo box is refreshed from TSADongle, which the blocking
                    // Invoke above has already rebuilt.
                    BeginInvoke(new UpdateHIDInvoke(Refresh_TSA_SerialNumber_ComboBox), new object[] { TSADongle });
                }
            } while (bDongleCaptureThreadRunning == true);
        }

        private void Close_Dongle_Capture_Thread()
        {
            // Clearing the flag ends the loop at its next check. Abort stops it at once, and the
            // wait loop blocks until the thread has ended.
            bDongleCaptureThreadRunning = false;
            if (DongleCaptureThread != null)
            {
                // Abort is skipped for a thread already aborted. The wait polls with Delay(1)
                // until the Aborted or Stopped bit appears.
                if (DongleCaptureThread.ThreadState != System.Threading.ThreadState.Aborted)
                {
                    DongleCaptureThread.Abort();
                    while ((DongleCaptureThread.ThreadState & (System.Threading.ThreadState.Aborted | System.Threading.ThreadState.Stopped)) == 0) 
                        Common.Function.Delay(1); 
                }
            }
        }

        /// <summary>
        /// Normalizes a dongle serial. Serials that are not TSA2012 are returned unchanged. For
        /// TSA2012 the fallback keeps characters 0–4, then "00001", then characters from index 10
        /// on. Substring(10) throws if the serial has fewer than 10 characters.
        /// </summary>
        private string Return_SerialNumber(string _DongleSerialNumber)
        {
            if (SpectrumAnalyzer.Model.Return_Product_Name(_DongleSerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
            {
                Byte[] szPath = System.Text.Encoding.ASCII.GetBytes(SystemFolder.FoldersOperation.MasterFolderPath);
                Byte[] szSerialNumber = new Byte[10];

                string strSerialNumber = _DongleSerialNumber.Substring(0, 5) + "00001" + _DongleSerialNumber.Substring(10);
                // The native call gets the master folder path bytes and fills the 10-byte buffer;
                // a nonzero return means it produced a serial.
                byte ret = Protocol.TSA2012API.Output_Serial_Number(ref szPath[0], ref szSerialNumber[0]);
                if (ret != 0)
                {
                    string strOutputSerialNumber = Encoding.ASCII.GetString(szSerialNumber, 0, szSerialNumber.Length).TrimEnd(null) + _DongleSerialNumber.Substring(10);
                    // The stored serial is used only when its characters 2–4 match the dongle's;
                    // otherwise the fallback built above is returned.
                    if (_DongleSerialNumber.Substring(2, 3) == strOutputSerialNumber.Substring(2, 3))
                        strSerialNumber = strOutputSerialNumber;
                }

                return strSerialNumber;
            }
            else
                return _DongleSerialNumber;
        }

        /// <summary>
        /// Reorders _TSADongle to match _USBDongle one to one, keeping the settings of dongles
        /// whose normalized serial is already listed. For example, with _TSADongle [A,B] and
        /// _USBDongle [B,C]: B is inserted at 0 giving [B,A,B], a new entry at 1 giving
        /// [B,new,A,B], and RemoveRange(2,2) leaves [B,new].
        /// </summary>
        private void Write_to_TSADongle(List<DongleParameter.TSADongleInfo> _TSADongle, List<DeviceManagement.USBDongleInfo> _USBDongle)
        {
            int i = 0;
            for (i = 0; i < _USBDongle.Count; i++)
            {
                bool bSNEqual = false ;
                for (int j = 0; j < _TSADongle.Count; j++)
                {
                    if (Return_SerialNumber(_USBDongle[i].SerialNumber) == _TSADongle[j].USBDongleInfo.SerialNumber)
                    {
                        _TSADongle.Insert(i, _TSADongle[j]);
                        bSNEqual = true;
                        break;
                    }
                }

                if (bSNEqual == false)
                    _TSADongle.Insert(i, new DongleParameter.TSADongleInfo());
            }
            // After the loop the first _USBDongle.Count entries are in the new order; the old
            // entries after them are dropped.
            _TSADongle.RemoveRange(_USBDongle.Count, _TSADongle.Count - _USBDongle.Count);
            
            for (i = 0; i < _TSADongle.Count; i++)
            {
                DongleParameter.TSADongleInfo tmpTSADongle = new DongleParameter.TSADongleInfo();
                // An entry whose USBDongleInfo equals an empty one is a placeholder inserted above
                // for an unknown dongle; it gets the default settings for its product.
                if (DeviceManagement.USBDongle.Is_USBDongle_Same(_TSADongle[i].USBDongleInfo, new DeviceManagement.USBDongleInfo()) == true)
                {
                   if (SpectrumAnalyzer.Model.Return_Product_Name(_USBDongle[i].SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
                      DongleParameter.TSA2012.Set_Default_Value(ref tmpTSADongle, _USBDongle[i]);
                   else
                      DongleParameter.VSA2017.Set_Default_Value(ref tmpTSADongle, tmpTSADongle.USBDongleInfo);
                }
                else
                {
                    tmpTSADongle = _TSADongle[i];
                }

                // Every entry gets the current handle, normalized serial, VID and PID, so kept
                // settings follow the dongle's new handle.
                tmpTSADongle.USBDongleInfo = new DeviceManagement.USBDongleInfo(_USBDongle[i].DeviceHandle, Return_SerialNumber(_USBDongle[i].SerialNumber), _USBDongle[i].VID, _USBDongle[i].PID);
                _TSADongle[i] = tmpTSADongle;
            }
        }


        /// <summary>
        /// Closes the DeviceHandle of USBDongle entries, one for each TSADongle entry; returns at
        /// once when USBDongle is empty.
        /// </summary>
        private void Close_All_Handle()
        {
            if (USBDongle.Count == 0)
                return;

            for (int i = 0; i < TSADongle.Count; i++)
                Win32.Kernel.CloseHandle(USBDongle[i].DeviceHandle);
        }


        /// <summary>
        /// Restarts a dongle with the given settings and returns the first error met, or
        /// Everything_OK.
        /// </summary>
        private Protocol.TSA2012.ErrorType Switch_Dongle(DongleParameter.TSADongleInfo _TSADongle)
        {
            int nIndex = Return_TSADongle_SelectedIndex(_TSADongle.USBDongleInfo.SerialNumber);
            // The receiving thread is closed before Stop_Dongle and restarted only after
            // Run_Dongle succeeds. If stopping fails, or Run is false, it stays closed.
            Close_TSA2012_Receiving_Data_Thread();
            Protocol.TSA2012.ErrorType sRet = Protocol.TSA2012API.Stop_Dongle(_TSADongle);
            if (sRet == Protocol.TSA2012.ErrorType.Everything_OK)
            {
                if (_TSADongle.TSA2012Para.Run)
                {
                    sRet = Protocol.TSA2012API.Run_Dongle(_TSADongle);
                    if (sRet == Protocol.TSA2012.ErrorType.Everything_OK)
                        Start_TSA2012_Receiving_Data_Thread();
                }
            }

            // On success the given settings replace the stored entry at the dongle's index; on
            // failure TSADongle keeps its previous entry.
            if (sRet == Protocol.TSA2012.ErrorType.Everything_OK)
                TSADongle[nIndex] = _TSADongle;
            else
                _TSADongle = TSADongle[nIndex] ;

            return sRet;
        }
        #endregion Dongle Capture Thread
    } //End of Public Class MainForm : Form
} //End of namespace TSA
