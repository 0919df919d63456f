/*
 * Turns a number typed for a second-function setting into a stored setting when Enter or a unit
 * button is pressed. The handler reads the ID of the setting being edited from the
 * SecondFunctionButtonInfo kept in txtInput.Tag. Where the setting has units, it picks the unit
 * from the pressed button's text. It then writes the converted value into curTSADongle's TSA2012
 * or VSA2017 parameters, the chart axis arrays, or the channel power and occupied bandwidth
 * objects. Each branch only records the follow-up work it needs in four local flags, and these are
 * acted on after the branch chain in a fixed order: panel refresh, reopening the text box,
 * redrawing the spectral chart, and sending the dongle command last, so the command carries values
 * already written.
 */
using System;
using System.Windows.Forms;

using SpectrumAnalyzer;
using Unit;
using ChannelPower = SpectrumAnalyzer.ChannelPower;
using OccupiedBandwidth = SpectrumAnalyzer.OccupiedBandwidth;
using DongleParameter;
using CustomizeButtons;

namespace TSA
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Runs for the button passed as sender, which must be a Button because its Text is read
        /// through a cast. What happens depends on whether the numeric text box or the combo box is
        /// shown; when neither is visible, nothing is done.
        /// </summary>
        private void btnEnter_Click( object sender , EventArgs e )
        {
            // All four flags start false, and each is set only by the branches that need that
            // follow-up. They are read only after the branch chain, which keeps the order of
            // refresh, re-edit, redraw and send in one place at the end.
            bool bn_Need_Update_Second_Function_Window = false;
            // Set only in the channel power branch, when Control_ChannelPower reports that no
            // command is needed; the chart display area is then updated locally instead.
            bool bn_Need_Control_ChannelPower = false;
            // When true, Send_Command_Process is called with curTSADongle as the very last step,
            // after every stored value and the panel have been updated.
            bool bn_Need_Send_Command = false;
            // Set when the value kept differs from what was typed (rounded, limited or
            // recalculated), so the text box is reopened to show the stored value in place of the
            // user's text.
            bool bn_Need_Set_Textbox = false;

            // Numeric editing path. txtInput.Tag must hold a SecondFunctionButtonInfo, because its
            // ID and ButtonFunction are read from it by cast below and at the end.
            if( txtInput.Visible == true )
            {
                // Text that is not a number yet, such as a lone sign or dot, is left for editing
                // like an empty box.
                double dInput;
                // double.TryParse follows the current culture's number format, so the decimal
                // separator depends on system settings. When parsing fails, none of the state
                // below is touched and no flag is acted on.
                if( double.TryParse( txtInput.Text , out dInput ) )
                {

                    // The pressed button's text is mapped to an index. Below, it selects a unit
                    // from FrequencyUnit or TimeUnit only when it lies inside that array's bounds,
                    // so any other index keeps the unit already shown in lblInputUnit.
                    int nButtonIndex = Return_Enter_Button_Index( ( ( Button )sender ).Text );

                    // Starts as the unit currently displayed and is written back to lblInputUnit
                    // after the branches, so a unit picked with this press stays selected for the
                    // next entry.
                    string strInputUnit = lblInputUnit.Text;

                    // Identifies which setting is being edited. Its low eight bits are also used
                    // at the end as an index into btnSecondFunction.
                    int nInputID = ( ( SecondFunctionButtonInfo )txtInput.Tag ).ID;

                    // Every ID in this list takes a frequency, so the pressed button is looked up
                    // in FrequencyUnit and the typed number is scaled by that unit before any
                    // inner branch uses it.
                    if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[0].ID ||
                        nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[1].ID ||
                        nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[2].ID ||
                        nInputID == SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons[0].ID ||
                        nInputID == SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[3].ID ||
                        nInputID == SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[4].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[0].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[1].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons[0].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[1].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[2].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[6].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[1].ID ||
                        nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[2].ID ||
                        nInputID == SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[2].ID )
                    {
                        // Example: an index of 2, inside FrequencyUnit's bounds, replaces the
                        // displayed unit with FrequencyUnit[2]. An index outside the bounds leaves
                        // strInputUnit as it was.
                        if( nButtonIndex >= UnitConversion.FrequencyUnit.GetLowerBound( 0 ) && nButtonIndex <= UnitConversion.FrequencyUnit.GetUpperBound( 0 ) )
                        {
                            strInputUnit = UnitConversion.FrequencyUnit[nButtonIndex];
                        }

                        // Only the branches inside this block use the scaled dInputValue. The
                        // branches further down use dInput exactly as typed, with no unit scaling.
                        double dInputValue = UnitConversion.ReturnValueWithoutUnit( dInput , strInputUnit );

                        // TSA2012 center, start, stop and span are not stored one by one. They are
                        // resolved together by Calculate_Frequency, and the dongle keeps only
                        // start, step and points.
                        if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[0].ID ||
                            nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[1].ID ||
                            nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[2].ID ||
                            nInputID == SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons[0].ID )
                        {
                            // TSA2012 frequency band.
                            UInt64 StartFrequency = Convert.ToUInt64( curTSADongle.TSA2012Para.StartFrequency ) * 10;
                            // Zero for stop and center frequency and UInt64.MaxValue for span
                            // are the values Calculate_Frequency receives for the quantities not
                            // being edited. Only the field that matches the pressed button is
                            // overwritten below.
                            UInt64 StopFrequency = 0;
                            UInt64 CenterFrequency = 0;
                            UInt64 SPAN = UInt64.MaxValue;
                            // Step and Points are also passed by ref, so Calculate_Frequency may
                            // change them; whatever it returns is stored back below.
                            UInt64 Step = Convert.ToUInt64( curTSADongle.TSA2012Para.Step );
                            UInt32 Points = curTSADongle.TSA2012Para.Points;

                            // Only the quantity matching the edited setting is replaced with the
                            // typed value. Convert.ToUInt64 rounds to the nearest integer, with
                            // halves going to even, and throws OverflowException for a value that
                            // rounds below zero.
                            if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[0].ID )
                            {
                                CenterFrequency = Convert.ToUInt64( dInputValue );
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[1].ID )
                            {
                                StartFrequency = Convert.ToUInt64( dInputValue );
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[2].ID )
                            {
                                // Only stop and span entries turn channel power off; center and
                                // start entries leave its state as it is.
                                StopFrequency = Convert.ToUInt64( dInputValue );

                                // Set channel power function to non-channel-power status.
                                ChannelPower.ChannelPowerFunction.ChannelPower.Enable = false;
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons[0].ID )
                            {
                                SPAN = Convert.ToUInt64( dInputValue );

                                // Set channel power function to non-channel-power status.
                                ChannelPower.ChannelPowerFunction.ChannelPower.Enable = false;
                            }

                            // Every quantity goes in by ref. Afterwards, StartFrequency, Step and
                            // Points are stored, while the returned stop, center and span are used
                            // only for the comparisons below.
                            TSA2012.Calculate_Frequency( ref StartFrequency , ref StopFrequency , ref CenterFrequency , ref SPAN , ref Step , ref Points , TSA2012.FrequencyBand );

                            // The start frequency was multiplied by 10 when read and is divided by
                            // 10 here. Integer division drops any remainder, so 1234567 is stored
                            // as 123456, and a quotient above UInt32.MaxValue throws
                            // OverflowException.
                            curTSADongle.TSA2012Para.StartFrequency = Convert.ToUInt32( StartFrequency / 10 );
                            // Convert.ToUInt32 throws OverflowException if the returned Step
                            // exceeds UInt32.MaxValue.
                            curTSADongle.TSA2012Para.Step = Convert.ToUInt32( Step );
                            curTSADongle.TSA2012Para.Points = Points;

                            // The amplitude array is rebuilt from the parameters just stored, so
                            // this must come after the writes above. Adjust_Amplitude_Index then
                            // receives the dongle by ref.
                            TSA2012.AmplitudeArray = TSA2012.Make_Amplitude_Array( curTSADongle , TSA2012.FrequencyBand );
                            TSA2012.Adjust_Amplitude_Index( ref curTSADongle );

                            // Compares the value Calculate_Frequency returned for the edited
                            // quantity with the typed value, as doubles. For example, a typed
                            // 100.5 Hz is passed in as 100, compares unequal, and the box is
                            // reopened with the stored value.
                            if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[0].ID )
                            {
                                if( CenterFrequency != dInputValue )
                                {
                                    bn_Need_Set_Textbox = true;
                                }
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[1].ID )
                            {
                                if( StartFrequency != dInputValue )
                                {
                                    bn_Need_Set_Textbox = true;
                                }
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[2].ID )
                            {
                                if( StopFrequency != dInputValue )
                                {
                                    bn_Need_Set_Textbox = true;
                                }
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons[0].ID )
                            {
                                if( SPAN != dInputValue )
                                {
                                    bn_Need_Set_Textbox = true;
                                }
                            }

                            // Both flags are set for every TSA2012 frequency edit, whether or not
                            // the value changed, so the panel is refreshed and a command is sent
                            // each time.
                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[0].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[1].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[1].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[2].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[1].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[2].ID )
                        {
                            // VSA2017 frequency band.
                            var updatedFrequencyType = VSA2017.UpdatedFrequencyType.CenterFreq;

                            // Center-type entries set the center frequency and mark the span as
                            // centered on it; start-type entries set the start and clear that
                            // mark. The update type tells Set_Parameter_from_Frequency which of
                            // the two changed, and CenterFreq stays as the default if neither list
                            // matches.
                            if( nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[0].ID ||
                                nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[2].ID ||
                                nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[2].ID )
                            {
                                curTSADongle.VSA2017Para.CenterFrequency = Convert.ToUInt64( dInputValue );
                                curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = true;
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[1].ID ||
                                nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[1].ID ||
                                nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[1].ID )
                            {
                                curTSADongle.VSA2017Para.StartFrequency = Convert.ToUInt64( dInputValue );
                                curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = false;
                                updatedFrequencyType = VSA2017.UpdatedFrequencyType.StartFreq;
                            }

                            // The recalculation works from the fields just written. Set_Amplitude
                            // then re-applies the amplitude already stored, so the amplitude call
                            // always follows the new frequency settings.
                            VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , updatedFrequencyType );
                            VSA2017.Set_Amplitude( ref curTSADongle , curTSADongle.VSA2017Para.Amplitude );

                            // The stored value is read back after the recalculation. If it no
                            // longer equals the typed value, compared as doubles, the box is
                            // reopened to show it.
                            if( nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[0].ID ||
                                nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[2].ID ||
                                nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[2].ID )
                            {
                                if( curTSADongle.VSA2017Para.CenterFrequency != dInputValue )
                                {
                                    bn_Need_Set_Textbox = true;
                                }
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons[1].ID ||
                                     nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[1].ID ||
                                     nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[1].ID )
                            {
                                if( curTSADongle.VSA2017Para.StartFrequency != dInputValue )
                                {
                                    bn_Need_Set_Textbox = true;
                                }
                            }

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons[0].ID )
                        {
                            // VSA2017 frequency span setup.
                            curTSADongle.VSA2017Para.SpanFrequency = Convert.ToUInt64( dInputValue );

                            // Update_Span runs on the new span first. The update type for the
                            // recalculation then comes from Return_Updated_Frequency_Type and not
                            // from the pressed button, because the span entry carries no choice
                            // between center and start.
                            VSA2017.Update_Span( ref curTSADongle );

                            VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , VSA2017.Return_Updated_Frequency_Type( curTSADongle ) );

                            // If Update_Span or the recalculation leaves a span different from the
                            // one typed, the box is reopened with the stored span.
                            if( curTSADongle.VSA2017Para.SpanFrequency != dInputValue )
                            {
                                bn_Need_Set_Textbox = true;
                            }

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[3].ID ||
                                 nInputID == SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[4].ID )
                        {
                            // Both bandwidths are stored as UInt32. Convert.ToUInt32 rounds, and
                            // throws for a value above UInt32.MaxValue or one that rounds below
                            // zero.
                            if( nInputID == SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[3].ID )
                            {
                                ChannelPower.ChannelPowerFunction.ChannelPower.ChannelBandWidth = Convert.ToUInt32( dInputValue );
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[4].ID )
                            {
                                ChannelPower.ChannelPowerFunction.ChannelPower.SignalBandWidth = Convert.ToUInt32( dInputValue );
                            }

                            // The panel is refreshed for both bandwidth entries. Whether a command
                            // follows is left to Control_ChannelPower.
                            bn_Need_Update_Second_Function_Window = true;

                            // Control_ChannelPower receives the spectral chart and the dongle by
                            // ref and returns whether a command is needed. The two flags are
                            // always opposite, so either the command is sent or only the chart
                            // display area is updated.
                            bn_Need_Send_Command = Control_ChannelPower( tchSpectralAnalysis , ref curTSADongle );

                            bn_Need_Control_ChannelPower = !bn_Need_Send_Command;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[6].ID )
                        {
                            // Changing the symbol rate also changes the span, which is the symbol
                            // rate times SamplesDividedBySymbol. For example, 1000000 times 2.5
                            // gives 2500000, and Convert.ToUInt64 rounds a fractional product.
                            curTSADongle.VSA2017Para.SymbolRate = Convert.ToUInt64( dInputValue );
                            curTSADongle.VSA2017Para.SpanFrequency = Convert.ToUInt64( curTSADongle.VSA2017Para.SymbolRate * curTSADongle.VSA2017Para.SamplesDividedBySymbol );
                            

                            // VSA2017 frequency band.
                            var updatedFrequencyType = VSA2017.UpdatedFrequencyType.CenterFreq;

                            // For digital modes, whether to center is not taken from the button
                            // but from FrequencyOfDigitalDemodulationIsCenterFrequency; a false
                            // result switches the recalculation to the start frequency.
                            if( VSA2017.FrequencyOfDigitalDemodulationIsCenterFrequency( curTSADongle ) )
                            {
                                curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = true;
                            }
                            else
                            {
                                curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = false;
                                updatedFrequencyType = VSA2017.UpdatedFrequencyType.StartFreq;
                            }

                            // Runs after the span and the centering flag have both been updated,
                            // so the recalculation uses the new span.
                            VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , updatedFrequencyType );

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[2].ID )
                        {
                            // The offset is kept in Hz, scaled by the chosen unit like the other
                            // frequencies. Convert.ToInt32 rounds it to the nearest whole number,
                            // and a value outside the Int32 range throws.
                            curTSADongle.VSA2017Para.FrequencyOffset = Convert.ToInt32( dInputValue );

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                    }
                    else if( nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[6].ID )
                    {
                        // This analog setting takes its unit from TimeUnit rather than
                        // FrequencyUnit, so the pressed button's index is checked against that
                        // array.
                        if( nButtonIndex >= UnitConversion.TimeUnit.GetLowerBound( 0 ) && nButtonIndex <= UnitConversion.TimeUnit.GetUpperBound( 0 ) )
                        {
                            strInputUnit = UnitConversion.TimeUnit[nButtonIndex];
                        }

                        double dInputValue = UnitConversion.ReturnValueWithoutUnit( dInput , strInputUnit );

                        // Get_SymbolRate_Value turns the scaled entry into a symbol rate. The rate
                        // is then limited to the range from SampleRateOfAnalogDemodulation[0] to
                        // SampleRateOfAnalogDemodulation[1]; a value outside it is replaced by the
                        // nearer limit and the box is reopened to show it.
                        curTSADongle.VSA2017Para.SymbolRate = VSA2017.Get_SymbolRate_Value( dInputValue , 10 );

                        if( curTSADongle.VSA2017Para.SymbolRate > VSA2017.SampleRateOfAnalogDemodulation[1] )
                        {
                            curTSADongle.VSA2017Para.SymbolRate = VSA2017.SampleRateOfAnalogDemodulation[1];
                            bn_Need_Set_Textbox = true;
                        }
                        else if( curTSADongle.VSA2017Para.SymbolRate < VSA2017.SampleRateOfAnalogDemodulation[0] )
                        {
                            curTSADongle.VSA2017Para.SymbolRate = VSA2017.SampleRateOfAnalogDemodulation[0];
                            bn_Need_Set_Textbox = true;
                        }

                        // The span follows the limited symbol rate, computed the same way as for
                        // digital demodulation: symbol rate times SamplesDividedBySymbol, rounded
                        // to UInt64.
                        curTSADongle.VSA2017Para.SpanFrequency = Convert.ToUInt64( curTSADongle.VSA2017Para.SymbolRate * curTSADongle.VSA2017Para.SamplesDividedBySymbol );

                        // VSA2017 frequency band.
                        var updatedFrequencyType = VSA2017.UpdatedFrequencyType.CenterFreq;

                        // AM and FM recalculate around the center frequency, and PM recalculates
                        // from the start frequency. For any other mode the centering flag is left
                        // as it was while the update type stays CenterFreq.
                        if( curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.AM ) ||
                            curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.FM ) )
                        {
                            curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = true;
                        }
                        else if( curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.PM ) )
                        {
                            curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = false;
                            updatedFrequencyType = VSA2017.UpdatedFrequencyType.StartFreq;
                        }

                        VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , updatedFrequencyType );

                        bn_Need_Update_Second_Function_Window = true;
                        bn_Need_Send_Command = true;
                    }
                    else if( nInputID == SecondFunctionButtonsDefine.VSA2017SweepTimeSecondFunctionButtons[0].ID )
                    {
                        // Sweep time is entered in a time unit, so the pressed button is looked up
                        // in TimeUnit.
                        if( nButtonIndex >= UnitConversion.TimeUnit.GetLowerBound( 0 ) && nButtonIndex <= UnitConversion.TimeUnit.GetUpperBound( 0 ) )
                        {
                            strInputUnit = UnitConversion.TimeUnit[nButtonIndex];
                        }

                        double dInputValue = UnitConversion.ReturnValueWithoutUnit( dInput , strInputUnit );

                        // Set_RBW runs before Get_Main_Period, which then receives the updated
                        // dongle together with the scaled time.
                        VSA2017.Set_RBW( ref curTSADongle );

                        uint newMainPeriod = VSA2017.Get_Main_Period( curTSADongle , dInputValue );

                        // The ratio of the new main period to the current one decides whether
                        // anything is stored. For example, 250 against 100 gives 2.5: in PLL mode
                        // the sample buffer is resized with 2.5, and the period becomes 250. By
                        // contrast, 50 against 100 gives 0.5 and leaves both unchanged.
                        double multiple = Convert.ToDouble( newMainPeriod ) / curTSADongle.VSA2017Para.ptlMainPeriod;

                        if( multiple > 1 )
                        {
                            // The buffer size is recalculated only in PLL working mode, and this
                            // runs while ptlMainPeriod still holds the old period.
                            if( VSA2017.Get_Dongle_Working_Mode( curTSADongle ) == VSA2017.DongleWorkingMode.PLL )
                            {
                                curTSADongle.VSA2017Para.ptlSampleBufferSize = VSA2017.Get_Sample_Buffer_Size( curTSADongle , multiple );
                            }

                            curTSADongle.VSA2017Para.ptlMainPeriod = newMainPeriod;
                        }


                        // Always set here, because the period in effect can differ from the time
                        // typed or stay unchanged; the box is reopened to show the setting that is
                        // actually in use.
                        bn_Need_Set_Textbox = true;

                        bn_Need_Update_Second_Function_Window = true;
                        bn_Need_Send_Command = true;
                    }
                    else if( nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[7].ID ||
                             nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[7].ID )
                    {
                        // Frame period also takes a time unit, chosen from the pressed button only
                        // when its index lies inside TimeUnit.
                        if( nButtonIndex >= UnitConversion.TimeUnit.GetLowerBound( 0 ) && nButtonIndex <= UnitConversion.TimeUnit.GetUpperBound( 0 ) )
                        {
                            strInputUnit = UnitConversion.TimeUnit[nButtonIndex];
                        }

                        // Convert.ToUInt32 rounds the scaled period to a whole number, and throws
                        // for a value above UInt32.MaxValue or one that rounds below zero.
                        curTSADongle.VSA2017Para.FramePeriod = Convert.ToUInt32( UnitConversion.ReturnValueWithoutUnit( dInput , strInputUnit ) );

                        // The recalculation here is always driven from the start frequency,
                        // whatever SetSpanWithCenterFrequency holds.
                        VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , VSA2017.UpdatedFrequencyType.StartFreq );

                        bn_Need_Update_Second_Function_Window = true;
                        bn_Need_Send_Command = true;
                    }
                    else
                    {
                        // The settings below take no unit. The typed number is used as dInput
                        // directly, and strInputUnit keeps the unit already displayed.
                        if( nInputID == SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[2].ID ||
                            nInputID == SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[3].ID )
                        {
                            // TSA2012 amplitude band.
                            double dAntennaFactor_db = double.MaxValue;
                            // double.MaxValue stays in whichever antenna value was not typed. A
                            // factor entry is stored as typed. A gain entry is passed with the
                            // factor still at double.MaxValue to Calculate_Antenna_Parameter, and
                            // the factor returned by ref is what gets stored.
                            double dAntennaGain_dBi = double.MaxValue;

                            if( nInputID == SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[2].ID )
                            {
                                dAntennaFactor_db = dInput;
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[3].ID )
                            {
                                // TSA2012 frequency band.
                                UInt64 StartFrequency = Convert.ToUInt64( curTSADongle.TSA2012Para.StartFrequency ) * 10;
                                UInt64 StopFrequency = 0;
                                UInt64 CenterFrequency = 0;
                                UInt64 SPAN = UInt64.MaxValue;
                                UInt64 Step = Convert.ToUInt64( curTSADongle.TSA2012Para.Step );
                                UInt32 Points = curTSADongle.TSA2012Para.Points;

                                // The frequency is recalculated only to get the center frequency
                                // that the antenna parameter calculation depends on. The stored
                                // TSA2012 frequency settings are left unchanged.
                                TSA2012.Calculate_Frequency( ref StartFrequency , ref StopFrequency , ref CenterFrequency , ref SPAN , ref Step , ref Points , TSA2012.FrequencyBand );

                                dAntennaGain_dBi = dInput;

                                // The center frequency from the local recalculation above is
                                // passed in, so the factor matches the band currently set. The
                                // value left in dAntennaFactor_db is stored below.
                                UnitConversion.Calculate_Antenna_Parameter( ref dAntennaFactor_db , ref dAntennaGain_dBi , CenterFrequency );
                            }

                            curTSADongle.TSA2012Para.AntennaFactor = dAntennaFactor_db;

                            // The amplitude array is rebuilt only when the serial number maps to
                            // ProductName[0]; other products just store the new factor.
                            if(Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[0])
                            {
                                TSA2012.AmplitudeArray = TSA2012.Make_Amplitude_Array( curTSADongle , TSA2012.FrequencyBand );
                                TSA2012.Adjust_Amplitude_Index( ref curTSADongle );
                            }

                            // Every antenna entry refreshes the panel and sends a command,
                            // whichever product is attached.
                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[0].ID )
                        {
                            // VSA2017 amplitude band.
                            dInput -= curTSADongle.VSA2017Para.AdditionalValueForUnit;

                            // AdditionalValueForUnit is subtracted first, so Set_Amplitude
                            // receives the value without the unit's offset.
                            VSA2017.Set_Amplitude( ref curTSADongle , dInput );

                            // The comparison is between strings, so the same number written
                            // differently also reopens the box. For example, "5.0" against a
                            // stored 5 gives "5", which differs.
                            if( txtInput.Text != Convert.ToString( curTSADongle.VSA2017Para.Amplitude ) )
                            {
                                bn_Need_Set_Textbox = true;
                            }

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[4].ID )
                        {
                            // VSA2017 amplitude band: spectrum analysis amplitude setup.
                            LeftAxisIncrementOfSpectralAnalysis[(int)Common.Constant.SpectralAnalysisChartType.Spectrum] = Math.Min( 10 , Math.Max( 1 , Convert.ToInt32( dInput ) ) );

                            // The increment stored above is rounded to an integer and limited to 1
                            // through 10; for example, 15 becomes 10, 0 becomes 1 and 3.6 becomes
                            // 4. The left axis is then redrawn from it.
                            Set_Spectral_Analysis_Left_Axis( tchSpectralAnalysis , curTSADongle );

                            // Reopens the box whenever the text differs from the stored integer,
                            // so an entry of "3.0" or one that was limited is replaced by the
                            // plain stored value.
                            if( txtInput.Text != Convert.ToString( Convert.ToInt32( LeftAxisIncrementOfSpectralAnalysis[(int)Common.Constant.SpectralAnalysisChartType.Spectrum] ) ) )
                            {
                                bn_Need_Set_Textbox = true;
                            }

                            // This is a display setting only: the panel is refreshed and no
                            // command is sent.
                            bn_Need_Update_Second_Function_Window = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[2].ID ||
                            nInputID == SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[3].ID )
                        {
                            // VSA2017 amplitude band: Antenna factor and antenna gain setup.
                            double dAntennaFactor_db = double.MaxValue;
                            // Same double.MaxValue marker as the TSA2012 antenna branch, left in
                            // whichever of the two values was not typed.
                            double dAntennaGain_dBi = double.MaxValue;

                            if( nInputID == SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[2].ID )
                            {
                                dAntennaFactor_db = dInput;
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons[3].ID )
                            {
                                dAntennaGain_dBi = dInput;
                            }

                            // Set_AntennaFactor receives both values and the dongle by ref. The
                            // spectral left axis is redrawn afterwards, and no command is sent.
                            VSA2017.Set_AntennaFactor( ref dAntennaFactor_db , ref dAntennaGain_dBi , ref curTSADongle );

                            Set_Spectral_Analysis_Left_Axis( tchSpectralAnalysis , curTSADongle );

                            bn_Need_Update_Second_Function_Window = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[1].ID ||
                            nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[2].ID ||
                            nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[3].ID ||
                            nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[4].ID ||
                            nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[5].ID ||
                            nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[6].ID )
                        {
                            // Axis values go into the analog or digital arrays according to the
                            // demodulation mode, at the index of the chart currently shown. For
                            // any other mode nothing is stored, but the panel is still refreshed.
                            if( curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.AM ) ||
                                curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.PM ) ||
                                curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.FM ) )
                            {
                                if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[1].ID )
                                {
                                    LeftAxisMaxValueOfAnalogDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = dInput;
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[2].ID )
                                {
                                    // Increments and grid pen counts take the absolute value, so
                                    // -5 becomes 5; the maximum and minimum keep their sign.
                                    LeftAxisIncrementOfAnalogDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Math.Abs( dInput );
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[3].ID )
                                {
                                    // Convert.ToUInt32 rounds the absolute value, so -4.6 gives a
                                    // count of 5.
                                    LeftAxisGridPenCountOfAnalogDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Convert.ToUInt32( Math.Abs( dInput ) );
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[4].ID )
                                {
                                    BottomAxisMinValueOfAnalogDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = dInput;
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[5].ID )
                                {
                                    BottomAxisIncrementOfAnalogDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Math.Abs( dInput );
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[6].ID )
                                {
                                    BottomAxisGridPenCountOfAnalogDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Convert.ToUInt32( Math.Abs( dInput ) );
                                }
                            }
                            else if( curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.BPSK ) ||
                                curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.QPSK ) ||
                                curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode._8PSK ) ||
                                curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.GMSK ) ||
                                curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.MSK ) )
                            {
                                if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[1].ID )
                                {
                                    LeftAxisMaxValueOfDigitalDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = dInput;
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[2].ID )
                                {
                                    // The digital arrays follow the same rules as the analog ones:
                                    // absolute values for increments and counts, signed values for
                                    // the maximum and minimum.
                                    LeftAxisIncrementOfDigitalDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Math.Abs( dInput );
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[3].ID )
                                {
                                    LeftAxisGridPenCountOfDigitalDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Convert.ToUInt32( Math.Abs( dInput ) );
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[4].ID )
                                {
                                    BottomAxisMinValueOfDigitalDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = dInput;
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[5].ID )
                                {
                                    BottomAxisIncrementOfDigitalDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Math.Abs( dInput );
                                }
                                else if( nInputID == SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[6].ID )
                                {
                                    BottomAxisGridPenCountOfDigitalDemodulation[curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation] = Convert.ToUInt32( Math.Abs( dInput ) );
                                }
                            }

                            bn_Need_Update_Second_Function_Window = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[5].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[5].ID )
                        {
                            // VSA2017 frequency band.
                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = dInput;
                            // The span is recalculated from the new samples-per-symbol value with
                            // the same product as the symbol rate entries, for example 1000000
                            // times 4 giving 4000000.
                            curTSADongle.VSA2017Para.SpanFrequency = Convert.ToUInt64( curTSADongle.VSA2017Para.SymbolRate * curTSADongle.VSA2017Para.SamplesDividedBySymbol );

                            var updatedFrequencyType = VSA2017.UpdatedFrequencyType.CenterFreq;

                            // The analog entry chooses centering by demodulation mode, while the
                            // digital entry asks FrequencyOfDigitalDemodulationIsCenterFrequency,
                            // matching the symbol rate branches above.
                            if( nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[5].ID )
                            {
                                if( curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.AM ) ||
                                    curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.FM ) )
                                {
                                    curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = true;
                                }
                                else if( curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte( VSA2017.DemodulationMode.PM ) )
                                {
                                    curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = false;
                                    updatedFrequencyType = VSA2017.UpdatedFrequencyType.StartFreq;
                                }
                            }
                            else if( nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[5].ID )
                            {
                                updatedFrequencyType = VSA2017.UpdatedFrequencyType.CenterFreq;

                                if( VSA2017.FrequencyOfDigitalDemodulationIsCenterFrequency( curTSADongle ) )
                                {
                                    curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = true;
                                }
                                else
                                {
                                    curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = false;
                                    updatedFrequencyType = VSA2017.UpdatedFrequencyType.StartFreq;
                                }
                            }

                            // Runs after the span and the centering flag are both updated, so the
                            // recalculation uses the new span.
                            VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , updatedFrequencyType );

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[8].ID )
                        {
                            // Convert.ToInt32 rounds the typed count to a whole number before the
                            // parameters are recalculated from the start frequency.
                            curTSADongle.VSA2017Para.SymbolDisplayNumberOfDigitalDemodulation = Convert.ToInt32( dInput );

                            VSA2017.Set_Parameter_from_Frequency( ref curTSADongle , VSA2017.UpdatedFrequencyType.StartFreq );

                            bn_Need_Update_Second_Function_Window = true;
                            bn_Need_Send_Command = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[4].ID ||
                                 nInputID == SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[4].ID )
                        {
                            // Phase shift and amplitude offset change only what is shown: the
                            // panel is refreshed and no command is sent.
                            curTSADongle.VSA2017Para.ShiftPhase = dInput;

                            bn_Need_Update_Second_Function_Window = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[3].ID )
                        {
                            curTSADongle.VSA2017Para.AmplitudeOffset = dInput;

                            bn_Need_Update_Second_Function_Window = true;
                        }
                        else if( nInputID == SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons[2].ID )
                        {
                            // The ratio is accepted from 0 to 100 inclusive. Outside that range,
                            // the entry is compared with the previous ratio before the nearer
                            // limit is stored; for example, 150 stores 100 and reopens the box.
                            if( dInput >= 0 && dInput <= 100 )
                            {
                                OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Ratio = dInput;
                            }
                            else
                            {
                                if( dInput != OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Ratio )
                                {
                                    bn_Need_Set_Textbox = true;
                                }

                                if( dInput > 100 )
                                {
                                    OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Ratio = 100;
                                }
                                else if( dInput < 0 )
                                {
                                    OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Ratio = 0;
                                }
                            }

                            bn_Need_Update_Second_Function_Window = true;
                        }
                    }

                    // Update buttons display with new unit.
                    lblInputUnit.Text = strInputUnit;

                    // Runs for every parsed entry, even when no branch matched. It receives the
                    // button for the edited ID from btnSecondFunction and that button's
                    // ButtonFunction.
                    Locate_Input_Controls( SecondFunctionButtons.Get_Second_Function_Button( btnSecondFunction , ( ( SecondFunctionButtonInfo )txtInput.Tag ).ID ) , ( ( SecondFunctionButtonInfo )txtInput.Tag ).ButtonFunction );

                    // Move the focus to txtInput after clicking second function button, which is for mouse control.
                    txtInput.Focus();

                    // The flagged follow-ups run in this order: panel refresh, text box reopen,
                    // chart display update, and command send last.
                    if( bn_Need_Update_Second_Function_Window )
                    {
                        // The panel's Tag, converted to a string, names the panel that is rebuilt.
                        Update_Second_Function_Panel( Convert.ToString ( pnlSecondFunctionButtons.Tag ) );
                    }

                    if( bn_Need_Set_Textbox )
                    {
                        // The low eight bits of the ID index btnSecondFunction; for example, an ID
                        // of 0x0103 reopens the box for element 3.
                        Open_Input_TextBox( btnSecondFunction[nInputID & 0x000000FF] );
                    }

                    if( bn_Need_Control_ChannelPower )
                    {
                        // Reached only from the channel power branch, when Control_ChannelPower
                        // reported that no command was needed.
                        Update_Spectral_Analysis_TeeChart_Display_Area();
                    }

                    if( bn_Need_Send_Command )
                    {
                        // Sent after all values, the panel and the text box are updated, so it
                        // reflects every change made above.
                        Send_Command_Process( curTSADongle );
                    }
                }
            }
            else if( cboInput.Visible == true )
            {
                // With the combo box shown, Enter only hides the input controls; no value is read
                // or sent here.
                Set_Input_Controls_Invisible();
            }
        }
    }
}
