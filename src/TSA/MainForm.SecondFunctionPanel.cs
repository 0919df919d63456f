/*
 * Refreshes the second-function button strip for whichever panel title is passed in.
 * Update_Second_Function_Panel walks one else-if chain of exact string comparisons against
 * function-button descriptions, system-button descriptions and two second-function-button
 * descriptions. The first match picks a branch, and nothing runs when no description matches.
 * Branches that depend on the device read curTSADongle into a local, pick the model from its
 * serial number through Return_Product_Name, and read either the TSA2012Para or the VSA2017Para
 * settings. Each branch fills an object[] of captions and a bool[] of enable flags, both sized to
 * the chosen button definition array, and hands them with btnSecondFunction to
 * Return_Second_Function_Button_Text.
 */
using System;
using SpectrumAnalyzer.ReferenceLine;
using SpectrumAnalyzer.ChannelPower;
using SpectrumAnalyzer.OccupiedBandwidth;
using Common;
namespace TSA
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// _PanelTitle is matched with the string == operator, which is an exact, ordinal,
        /// case-sensitive comparison. A title that differs in case or spacing from every
        /// description leaves the buttons as they were. In every branch, text slots left unassigned
        /// stay null, and enable slots left unassigned stay false, the default for a new bool
        /// array; Return_Second_Function_Button_Text receives them as they are. Every fixed index
        /// written below assumes the matching definition array is at least that long; a shorter
        /// array throws IndexOutOfRangeException.
        /// </summary>
        private void Update_Second_Function_Panel(string _PanelTitle)
        {
            #region 刷新频率面板

            // Frequency panel. The two model branches differ in where the numbers come from. The
            // TSA2012 path derives start, centre and stop through Calculate_Frequency, while the
            // VSA2017 path shows the stored VSA2017Para values directly. A serial number that maps
            // to neither ProductName[0] nor ProductName[1] fails both tests and leaves the panel
            // untouched.
            if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[0])     //刷新频率面板
            {
                // Each device-dependent branch first reads curTSADongle into this local and then
                // reads from the local. The model test and the values shown therefore come from
                // what curTSADongle held when the branch started.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                // Return_Product_Name maps the dongle's USB serial number to a product name. The
                // result is compared with ProductName[0] here and with ProductName[1] in the
                // else-if, so the serial number decides whether TSA2012Para or VSA2017Para is
                // read.
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])        //2012P
                {
                    ulong tempStartFrequency, tempCenterFrequency, tempStopFrequency, tempSpan;
                    ulong tempStep;
                    uint tempPoints;
                    // The stored start frequency is converted to ulong and multiplied by ten
                    // before Calculate_Frequency sees it, so a stored 2400 enters as 24000.
                    // Convert.ToUInt64 throws OverflowException for a negative value, which would
                    // abort the refresh at this point.
                    tempStartFrequency = Convert.ToUInt64(curTSADongleCopied.TSA2012Para.StartFrequency) * 10;
                    // Values passed by ref must be assigned first. Calculate_Frequency therefore
                    // receives 0, 0 and UInt64.MaxValue as the starting center, stop and
                    // span.
                    tempCenterFrequency = 0;
                    tempStopFrequency = 0;
                    tempSpan = UInt64.MaxValue;
                    // Step and Points go in unchanged. Because they are passed by ref,
                    // Calculate_Frequency may rewrite them, but only the frequency outputs are
                    // read afterwards.
                    tempStep = Convert.ToUInt64(curTSADongleCopied.TSA2012Para.Step);
                    tempPoints = curTSADongleCopied.TSA2012Para.Points;
                    // Calculate_Frequency works on all six values in place against
                    // TSA2012.FrequencyBand. The captions show whatever it leaves in
                    // tempCenterFrequency, tempStartFrequency and tempStopFrequency, not the
                    // scaled start that went in.
                    DongleParameter.TSA2012.Calculate_Frequency(ref tempStartFrequency, ref tempStopFrequency,
                                          ref tempCenterFrequency, ref tempSpan, ref tempStep, ref tempPoints,
                                          DongleParameter.TSA2012.FrequencyBand);
                    // text and enable are sized from the definition array and passed alongside it,
                    // so slot i travels with definition entry i. The order centre, start, stop
                    // written here must follow the order of entries in
                    // TSA2012FrequencySecondFunctionButtons.
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons.Length];
                    text[0] = tempCenterFrequency;
                    text[1] = tempStartFrequency;
                    text[2] = tempStopFrequency;
                    // Only the three frequency buttons are enabled explicitly. Any further entries
                    // in the definition keep false and are therefore passed as disabled.
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    enable[2] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons, text, enable);
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])    //2017S
                {
                    // For the VSA2017 model, centre and start come straight from VSA2017Para with
                    // no recalculation. Only two slots are set and enabled.
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons.Length];
                    text[0] = curTSADongleCopied.VSA2017Para.CenterFrequency;
                    text[1] = curTSADongleCopied.VSA2017Para.StartFrequency;
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FrequencySecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新扫宽面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[4]) //扫宽
            {
                // Span panel. The TSA2012 path repeats the Calculate_Frequency setup of the
                // frequency panel, but only the span it computes is shown.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])        //2012P
                {
                    ulong tempStartFrequency, tempStopFrequency, tempCenterFrequency, tempSpan;
                    ulong tempStep;
                    uint tempPoints;
                    tempStartFrequency = Convert.ToUInt64(curTSADongleCopied.TSA2012Para.StartFrequency) * 10;
                    tempStopFrequency = 0;
                    tempCenterFrequency = 0;
                    tempSpan = UInt64.MaxValue;
                    tempStep = Convert.ToUInt64(curTSADongleCopied.TSA2012Para.Step);
                    tempPoints = curTSADongleCopied.TSA2012Para.Points;
                    DongleParameter.TSA2012.Calculate_Frequency(ref tempStartFrequency, ref tempStopFrequency,
                                          ref tempCenterFrequency, ref tempSpan, ref tempStep, ref tempPoints,
                                          DongleParameter.TSA2012.FrequencyBand);
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons.Length];
                    // tempSpan is stored as a boxed ulong, as Calculate_Frequency left it. By
                    // contrast, text[1] in the VSA2017 branch is converted to a string first.
                    text[0] = tempSpan;
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons.Length];
                    enable[0] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SpanSecondFunctionButtons, text, enable);
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons.Length];
                    // SpanFrequency is read from the stored parameters. The second caption is the
                    // string form of whatever Return_Updated_Frequency_Type returns for this
                    // dongle.
                    text[0] = curTSADongleCopied.VSA2017Para.SpanFrequency;
                    text[1] = Convert.ToString(DongleParameter.VSA2017.Return_Updated_Frequency_Type(curTSADongleCopied));
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons.Length];
                    enable[0] = true;
                    // enable[0] is first set true and then overwritten. The repeated product-name
                    // test is the same one that selected this branch, so CanModifySpanOrNot
                    // decides the span button whenever this branch runs.
                    if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
                        enable[0] = DongleParameter.VSA2017.CanModifySpanOrNot(curTSADongleCopied);
                    // The second span button follows the first, so both are greyed out together
                    // when CanModifySpanOrNot returns false. Slot 2 is always enabled and slot 3
                    // always disabled, which needs at least four entries in the definition.
                    enable[1] = enable[0];
                    enable[2] = true;
                    enable[3] = false;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons, text, enable);
                }
            }  

            #endregion

            #region 刷新幅度面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[8])     //刷新幅度面板
            {
                // Amplitude panel. Both model paths compute an antenna factor and gain for a
                // frequency before filling the captions. The TSA2012 path uses the centre
                // frequency from Calculate_Frequency; the VSA2017 path uses the stored
                // CenterFrequency.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])        //2012P
                {
                    ulong tempStartFrequency, tempCenterFrequency, tempStopFrequency, tempSpan;
                    ulong tempStep;
                    uint tempPoints;
                    // The start-frequency scaling and the initial centre, stop and span are the
                    // same as in the frequency panel, so tempCenterFrequency here matches the
                    // centre caption shown there.
                    tempStartFrequency = Convert.ToUInt64(curTSADongleCopied.TSA2012Para.StartFrequency) * 10;
                    tempCenterFrequency = 0;
                    tempStopFrequency = 0;
                    tempSpan = UInt64.MaxValue;
                    tempStep = Convert.ToUInt64(curTSADongleCopied.TSA2012Para.Step);
                    tempPoints = curTSADongleCopied.TSA2012Para.Points;
                    DongleParameter.TSA2012.Calculate_Frequency(ref tempStartFrequency, ref tempStopFrequency,
                                          ref tempCenterFrequency, ref tempSpan, ref tempStep, ref tempPoints,
                                          DongleParameter.TSA2012.FrequencyBand);
                    // The antenna factor is copied into a local because
                    // Calculate_Antenna_Parameter takes it by ref. The caption shows the value
                    // after the call; TSA2012Para.AntennaFactor itself is not assigned here.
                    double tempAntennaFactor = curTSADongleCopied.TSA2012Para.AntennaFactor;
                    // The antenna gain starts at Double.MaxValue and is passed by ref, so text[3]
                    // shows whatever Calculate_Antenna_Parameter leaves in it.
                    double tempAntennaGain = Double.MaxValue;
                    // The frequency argument is tempCenterFrequency as left by Calculate_Frequency
                    // above, so this call must stay after that one. If it ran first, it would
                    // receive the initial 0.
                    Unit.UnitConversion.Calculate_Antenna_Parameter(ref tempAntennaFactor,ref tempAntennaGain,
                                                                    tempCenterFrequency);
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons.Length];
                    // TSA2012Para.Amplitude is an index into AmplitudeArray, not a level itself.
                    // The looked-up value is rounded to two decimals before it becomes a string,
                    // so a table entry of -20.456 shows as -20.46. An index outside the table
                    // throws.
                    text[0] = Convert.ToString(Math.Round(DongleParameter.TSA2012.AmplitudeArray[curTSADongleCopied.TSA2012Para.Amplitude],2));
                    // AmplitudeUnitIndex selects the unit name from the shared AmplitudeUnit list,
                    // which the VSA2017 branch also uses with its own index.
                    text[1] = Unit.UnitConversion.AmplitudeUnit[curTSADongleCopied.TSA2012Para.AmplitudeUnitIndex];
                    text[2] = tempAntennaFactor;
                    text[3] = tempAntennaGain;
                    // Convert.ToInt32 turns a bool into 0 for false and 1 for true.
                    // SwitchStatusText[0] is therefore shown for false and SwitchStatusText[1] for
                    // true. The same lookup builds every switch caption in this method.
                    text[4] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.TSA2012Para.ExternalAttenuator)];
                    // All five amplitude buttons are enabled for this model, whatever the stored
                    // state.
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    enable[2] = true;
                    enable[3] = true;
                    enable[4] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons, text, enable);
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    // Here the antenna parameters are computed for the stored
                    // VSA2017Para.CenterFrequency, without going through Calculate_Frequency.
                    double tempAntennaFactor = curTSADongleCopied.VSA2017Para.AntennaFactor;
                    double tempAntennaGain = Double.MaxValue;
                    Unit.UnitConversion.Calculate_Antenna_Parameter(ref tempAntennaFactor, ref tempAntennaGain,
                                                                    curTSADongleCopied.VSA2017Para.CenterFrequency);
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons.Length];
                    // The shown amplitude is the stored Amplitude plus AdditionalValueForUnit.
                    // With an Amplitude of -30 and an added value of 13, the caption is -17. The
                    // sum is boxed without rounding.
                    text[0] = curTSADongleCopied.VSA2017Para.Amplitude + curTSADongleCopied.VSA2017Para.AdditionalValueForUnit;
                    text[1] = Unit.UnitConversion.AmplitudeUnit[curTSADongleCopied.VSA2017Para.AmplitudeUnitIndex];
                    text[2] = tempAntennaFactor;
                    text[3] = tempAntennaGain;
                    // The fifth caption comes from the form's LeftAxisIncrementOfSpectralAnalysis
                    // array, at the position of the Spectrum member of SpectralAnalysisChartType
                    // cast to int.
                    text[4] = LeftAxisIncrementOfSpectralAnalysis[(int)Constant.SpectralAnalysisChartType.Spectrum];
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    enable[2] = true;
                    enable[3] = true;
                    enable[4] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AmplitudeSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新分辨率带宽面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[12]) //分辨率带宽
            {
                // Resolution-bandwidth panel. For the TSA2012 model it shows one table entry; for
                // the VSA2017 model it shows an auto switch plus the RBW value.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])        //2012P
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012ResolutionBandWidthSecondFunctionButtons.Length];
                    // TSA2012Para.ResolutionBandWidth is an index into the
                    // TSA2012.ResolutionBandWidth table, and the looked-up entry is what is shown.
                    text[0] = DongleParameter.TSA2012.ResolutionBandWidth[curTSADongleCopied.TSA2012Para.ResolutionBandWidth];
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012ResolutionBandWidthSecondFunctionButtons.Length];
                    enable[0] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.TSA2012ResolutionBandWidthSecondFunctionButtons, text, enable);
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    // The VSA2017 path chooses its button set by working mode. PLL uses the PLL
                    // definition and the AutoRBWOfPLL flag; every other mode uses the FFT
                    // definition and AutoRBWOfFFT. Both sets show the same RBW value.
                    if(DongleParameter.VSA2017.Get_Dongle_Working_Mode(curTSADongleCopied)==DongleParameter.VSA2017.DongleWorkingMode.PLL)
                    {
                        object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons.Length];
                        text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.VSA2017Para.AutoRBWOfPLL)];
                        text[1] = curTSADongleCopied.VSA2017Para.RBW;
                        bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons.Length];
                        enable[0] = true;
                        // The manual RBW button is enabled only while automatic RBW is off.
                        // Turning the auto flag on greys out the value button at the next refresh.
                        enable[1] = !curTSADongleCopied.VSA2017Para.AutoRBWOfPLL;
                        CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                        CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons, text, enable);
                    }
                    else 
                    {
                        object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons.Length];
                        text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.VSA2017Para.AutoRBWOfFFT)];
                        text[1] = curTSADongleCopied.VSA2017Para.RBW;
                        bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons.Length];
                        enable[0] = true;
                        // Same rule as the PLL set, driven here by AutoRBWOfFFT.
                        enable[1] = !curTSADongleCopied.VSA2017Para.AutoRBWOfFFT;
                        CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                        CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons, text, enable);
                    }
                }
            }

            #endregion

            #region 刷新视频带宽面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[16]) //视频带宽
            {
                // Video-bandwidth panel, refreshed only for the ProductName[1] model. For any
                // other model nothing is refreshed.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons.Length];
                    text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.VSA2017Para.AutoVBW)];
                    text[1] = curTSADongleCopied.VSA2017Para.VBW;
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons.Length];
                    // CanModifyVBWOrNot gates both buttons, and the value button also needs
                    // AutoVBW off. The non-short-circuit & evaluates CanModifyVBWOrNot even when
                    // AutoVBW is on, so it is called twice per refresh.
                    enable[0] = DongleParameter.VSA2017.CanModifyVBWOrNot(curTSADongleCopied);
                    enable[1] = !curTSADongleCopied.VSA2017Para.AutoVBW & DongleParameter.VSA2017.CanModifyVBWOrNot(curTSADongleCopied);
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新检波面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[5]) //检波
            {
                // Detector panel, refreshed only for the ProductName[1] model. Captions mark which
                // detector is active, and enable flags come from per-type checks.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons.Length];
                    // The loop starts at GetLowerBound(0), which is 0 for a C# array.
                    // Get_Detector_Type is called and converted to a string on every pass. A
                    // button shows SwitchStatusText[1] only when that string equals its
                    // Description exactly; if none matches, every button shows
                    // SwitchStatusText[0].
                    for (int i = CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons.GetLowerBound(0);
                             i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons.Length; 
                             i++)
                    {
                        if(System.Convert.ToString(DongleParameter.VSA2017.Get_Detector_Type(curTSADongleCopied)) 
                           == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[i].Description)
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[1];
                        }
                        else
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[0];
                        }
                    }
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons.Length];
                    // Each detector button's enable flag comes from CanModifyDetectorTypeOrNot for
                    // one fixed type, in the order Sample, Average, Max, Min, Normal. Captions are
                    // matched by Description but enables by position, so these positions must
                    // follow the definition's order.
                    enable[0] = DongleParameter.VSA2017.CanModifyDetectorTypeOrNot(curTSADongleCopied , DongleParameter.VSA2017.DetectorType.Sample);
                    enable[1] = DongleParameter.VSA2017.CanModifyDetectorTypeOrNot(curTSADongleCopied , DongleParameter.VSA2017.DetectorType.Average);
                    enable[2] = DongleParameter.VSA2017.CanModifyDetectorTypeOrNot(curTSADongleCopied , DongleParameter.VSA2017.DetectorType.Max);
                    enable[3] = DongleParameter.VSA2017.CanModifyDetectorTypeOrNot(curTSADongleCopied , DongleParameter.VSA2017.DetectorType.Min);
                    enable[4] = DongleParameter.VSA2017.CanModifyDetectorTypeOrNot(curTSADongleCopied , DongleParameter.VSA2017.DetectorType.Normal);
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新扫频时间面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[1]) //扫频时间
            {
                // Sweep-time panel. Each model has its own definition and its own source for the
                // sweep time.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])        //2012P
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons.Length];
                    // TSA2012Para.SweepTime is an index into the TSA2012.SweepTime table. The
                    // second caption reflects bFastScan, which is a form field rather than a
                    // dongle parameter.
                    text[0] = DongleParameter.TSA2012.SweepTime[curTSADongleCopied.TSA2012Para.SweepTime];
                    text[1] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(bFastScan)];
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons, text, enable);
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SweepTimeSecondFunctionButtons.Length];
                    // The VSA2017 sweep time is computed by Get_Sweep_Time. The button is editable
                    // only when CanModifyMainPeriodOrNot allows it.
                    text[0] = DongleParameter.VSA2017.Get_Sweep_Time(curTSADongleCopied);
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SweepTimeSecondFunctionButtons.Length];
                    enable[0] = DongleParameter.VSA2017.CanModifyMainPeriodOrNot(curTSADongleCopied);
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SweepTimeSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新参考线面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[2])     //参考线面板
            {
                // Reference-line panel. It reads only the shared
                // ReferenceLineFunction.ReferenceLine state, so it runs with no model check.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.Enable)];
                // SourceSeriesIndex selects the name from SeriesNameWhereReferenceLineComeFrom.
                // text[2] and text[3] stay null.
                text[1] = SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.SeriesNameWhereReferenceLineComeFrom[ReferenceLineFunction.ReferenceLine.SourceSeriesIndex];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons.Length];
                // The on/off button is always usable. The other three follow Enable, so they are
                // disabled while the reference line is off.
                enable[0] = true;
                enable[1] = ReferenceLineFunction.ReferenceLine.Enable;
                enable[2] = ReferenceLineFunction.ReferenceLine.Enable;
                enable[3] = ReferenceLineFunction.ReferenceLine.Enable;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons, text,enable);
            }

            #endregion

            #region 刷新标记面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[9])     //标记面板
            {
                // Marker panel for the marker at CurrentMarksIndex, a form field; an index outside
                // MarkerOfSpectrumAnalyzer throws. Captions 3 to 7 stay null.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons.Length];
                text[0] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Name;
                text[1] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable)];
                // SeriesIndex names the series the marker sits on, looked up in
                // SeriesNameWhereMarkerCanLive. The channel-power and occupied-bandwidth panels
                // use the same list.
                text[2] = SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive[SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons.Length];
                enable[0] = true;
                enable[1] = true;
                // Buttons 2, 5 and 6 need the marker on. Buttons 3 and 4 also need
                // AutomaticTrackingFunctionIndex to be 0; with any other index they stay disabled
                // even for an enabled marker. Buttons 0, 1 and 7 are always enabled.
                enable[2] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable;
                enable[3] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable && 
                            SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0;
                enable[4] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable && 
                            SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0;
                enable[5] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable;
                enable[6] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable;
                enable[7] = true;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons, text, enable);
            }

            #endregion

            #region 刷新Δ标记面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[13])    //Δ标记面板
            {
                // Δ-marker panel covering four delta markers, each taking three consecutive slots.
                // Those slots hold its on/off caption, then the names of its start and end
                // markers, looked up in MarkerOfSpectrumAnalyzer by StartMarkerIndex and
                // EndMarkerIndex. Delta marker 2, for example, fills slots 6, 7 and 8.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].Enable)];
                text[1] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].StartMarkerIndex].Name;
                text[2] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].EndMarkerIndex].Name;
                text[3] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].Enable)];
                text[4] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].StartMarkerIndex].Name;
                text[5] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].EndMarkerIndex].Name;
                text[6] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].Enable)];
                text[7] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].StartMarkerIndex].Name;
                text[8] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].EndMarkerIndex].Name;
                text[9] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].Enable)];
                text[10] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].StartMarkerIndex].Name;
                text[11] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].EndMarkerIndex].Name;
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons.Length];
                // Within each group of three, the switch slot is always enabled. The start and end
                // slots follow that delta marker's Enable, so delta marker 1 being off disables
                // only slots 4 and 5.
                enable[0] = true;
                enable[1] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].Enable;
                enable[2] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[0].Enable;
                enable[3] = true;
                enable[4] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].Enable;
                enable[5] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[1].Enable;
                enable[6] = true;
                enable[7] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].Enable;
                enable[8] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[2].Enable;
                enable[9] = true;
                enable[10] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].Enable;
                enable[11] = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[3].Enable;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons, text, enable);
            }
            #endregion

            #region 刷新限制线面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[6])     //限制线面板
            {
                // Limit-line panel. Only slots 0, 1, 3, 5, 7 and 8 receive captions; slots 2, 4
                // and 6 stay null.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable)];
                text[1] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable)];
                text[3] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable)];
                // LimitLines.DetectorMode is an index into LimitLineDetectorMode, and the
                // looked-up caption is shown.
                text[5] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLineDetectorMode[SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.DetectorMode];
                text[7] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.AlarmSound)];
                text[8] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.AutoStop)];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons.Length];
                enable[0] = true;
                // Every button except the master switch needs LimitLines.Enable. Slot 2 also needs
                // the upper-limit switch, and slot 4 the lower-limit switch. With Enable true and
                // LimitLineUpperLimitEnable false, slot 2 is off while slots 1 and 3 stay on.
                enable[1] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;
                enable[2] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable &
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable;
                enable[3] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;
                enable[4] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable &
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable;
                enable[5] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;
                enable[6] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;
                enable[7] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;
                enable[8] = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons, text, enable);
            }

            #endregion

            #region 刷新信道功率面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[17])     //信道功率面板
            {
                // Channel-power panel. It reads only ChannelPowerFunction.ChannelPower, so it runs
                // without a model check.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(ChannelPowerFunction.ChannelPower.Enable)];
                // SeriesIndex names the series from the marker module's
                // SeriesNameWhereMarkerCanLive list.
                text[1] = SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive[SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.SeriesIndex];
                text[2] = ChannelPowerFunction.ChannelPower.ChannelNumber;
                text[3] = ChannelPowerFunction.ChannelPower.ChannelBandWidth;
                text[4] = ChannelPowerFunction.ChannelPower.SignalBandWidth;
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons.Length];
                // The switch is always usable. Series, channel number, channel bandwidth and
                // signal bandwidth all follow ChannelPower.Enable.
                enable[0] = true;
                enable[1] = ChannelPowerFunction.ChannelPower.Enable;
                enable[2] = ChannelPowerFunction.ChannelPower.Enable;
                enable[3] = ChannelPowerFunction.ChannelPower.Enable;
                enable[4] = ChannelPowerFunction.ChannelPower.Enable;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons, text, enable);
            }

            #endregion

            #region 刷新IQ选择面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[14])   //IQ选择面板
            {
                // IQ-selection panel, refreshed only for the ProductName[1] model.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons.Length];
                    text[0] = DongleParameter.VSA2017.Get_IQ_Mode_Description(curTSADongleCopied);
                    // The bandwidth caption is derived by Get_Lowpass_Filter_Bandwidth from the
                    // stored ptlMax2112LowpassFilterRegister value, not read from a bandwidth
                    // field.
                    text[1] = DongleParameter.VSA2017.Get_Lowpass_Filter_Bandwidth(curTSADongleCopied.VSA2017Para.ptlMax2112LowpassFilterRegister);

                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons.Length];
                    enable[0] = true;
                    // The filter button is editable only while ExternalIQ is true.
                    enable[1] = curTSADongleCopied.VSA2017Para.ExternalIQ;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.IQSelectionSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新时钟选择面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[18])   //时钟选择面板
            {
                // Clock-selection panel, refreshed only for the ProductName[1] model. It has one
                // caption, from Get_XTAL_Divider_Setting_Description, and one always-enabled
                // button.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.ClockSelectionSecondFunctionButtons.Length];
                    text[0] = DongleParameter.VSA2017.Get_XTAL_Divider_Setting_Description(curTSADongleCopied);

                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.ClockSelectionSecondFunctionButtons.Length];
                    enable[0] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.ClockSelectionSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新调频解调面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[3])     //调频解调面板
            {
                // Analog-demodulation panel. The stored DemodulationMode byte is cast to the
                // DemodulationMode enum and named by Return_Demodulation_Name, which is called
                // again on every loop pass.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons.Length];
                    for (int i = 0; i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons.Length; i++ )
                    {
                        // A button shows SwitchStatusText[1] when its Description equals that
                        // name, and SwitchStatusText[0] otherwise. A mode whose name matches no
                        // Description in this set leaves every button at SwitchStatusText[0].
                        if (CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[i].Description
                            ==DongleParameter.VSA2017.Return_Demodulation_Name((DongleParameter.VSA2017.DemodulationMode)curTSADongleCopied.VSA2017Para.DemodulationMode))
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(true)];
                        }
                        else
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(false)];
                        }
                    }
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons.Length];
                    // Every button in this set is enabled, whatever the current mode.
                    for (int i = 0; i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons.Length; i++)
                    {
                        enable[i] = true;
                    }
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新数字解调面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[7])     //数字解调面板
            {
                // Digital-demodulation panel, built the same way as the analog one but against
                // VSA2017DigitalDemodulationSecondFunctionButtons.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons.Length];
                    for (int i = 0; i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons.Length; i++)
                    {
                        if (CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[i].Description
                            == DongleParameter.VSA2017.Return_Demodulation_Name((DongleParameter.VSA2017.DemodulationMode)curTSADongleCopied.VSA2017Para.DemodulationMode))
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(true)];
                        }
                        else
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(false)];
                        }
                    }
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons.Length];
                    for (int i = 0; i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons.Length; i++)
                    {
                        enable[i] = true;
                    }
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新相位噪声面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[11])     //相位噪声面板
            {
                // Built the same way again, against VSA2017PhaseDemodulationSecondFunctionButtons,
                // with every button enabled.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons.Length];
                    for (int i = 0; i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons.Length; i++)
                    {
                        if (CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[i].Description
                            == DongleParameter.VSA2017.Return_Demodulation_Name((DongleParameter.VSA2017.DemodulationMode)curTSADongleCopied.VSA2017Para.DemodulationMode))
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(true)];
                        }
                        else
                        {
                            text[i] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(false)];
                        }
                    }
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons.Length];
                    for (int i = 0; i < CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons.Length; i++)
                    {
                        enable[i] = true;
                    }
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新触发面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[15])   //触发面板
            {
                // Trigger panel, refreshed only for the ProductName[1] model. It has one switch
                // caption, from TriggerIsOn, and that button is always enabled.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017TriggerSecondFunctionButtons.Length];
                    text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.VSA2017Para.TriggerIsOn)];
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017TriggerSecondFunctionButtons.Length];
                    enable[0] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017TriggerSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新占用带宽面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[10])     //占用带宽面板
            {
                // Occupied-bandwidth panel, reading only
                // OccupiedBandwidthFunction.OccupiedBandwidth. Ratio is shown as stored, and the
                // series and ratio buttons follow Enable.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(OccupiedBandwidthFunction.OccupiedBandwidth.Enable)];
                text[1] = SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive[SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex];
                text[2] = OccupiedBandwidthFunction.OccupiedBandwidth.Ratio;
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons.Length];
                enable[0] = true;
                enable[1] = OccupiedBandwidthFunction.OccupiedBandwidth.Enable;
                enable[2] = OccupiedBandwidthFunction.OccupiedBandwidth.Enable;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons, text, enable);
            }

            #endregion

            #region 刷新解调设置面板

            else if (_PanelTitle == CustomizeButtons.AllButtons.FunctionButtonsDescription[19])   //解调设置面板
            {
                // Demodulation-setup panel. There is no model check here; DemodulationMode alone
                // chooses the branch. AM, PM or FM select the analog set; BPSK, QPSK, _8PSK, GMSK
                // or MSK select the digital set. Any other mode value leaves the panel unchanged.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                // DemodulationMode is stored as a byte, so each enum member is converted with
                // Convert.ToByte before the comparison.
                if (curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                {
                    // Enum.GetValues returns the members sorted by underlying value.
                    // CurrentChartIndexOfDemodulation is used as a position in that array, not as
                    // an enum value, so index 1 shows the name of the second member in that order.
                    // An index at or beyond the member count throws.
                    Array chartTypes = Enum.GetValues(typeof(Constant.AnalogDemodulationChartType));
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons.Length];
                    text[0] = chartTypes.GetValue(curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation).ToString();
                    text[1] = curTSADongleCopied.VSA2017Para.StartFrequency;
                    text[2] = curTSADongleCopied.VSA2017Para.CenterFrequency;
                    text[3] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.VSA2017Para.AutoPhaseShift)];
                    text[4] = curTSADongleCopied.VSA2017Para.ShiftPhase;
                    text[5] = curTSADongleCopied.VSA2017Para.SamplesDividedBySymbol;
                    // The analog setup shows Get_MsDiv_Value computed from SymbolRate with the
                    // argument 10, whereas the digital setup shows SymbolRate itself.
                    text[6] = DongleParameter.VSA2017.Get_MsDiv_Value(curTSADongleCopied.VSA2017Para.SymbolRate, 10);
                    text[7] = curTSADongleCopied.VSA2017Para.FramePeriod;
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons.Length];
                    enable[0] = true;
                    // AM and FM make the centre-frequency button editable and the start-frequency
                    // button not. PM, the only other mode that reaches this branch, does the
                    // reverse.
                    if (curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM)
                        || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                    {
                        enable[1] = false;
                        enable[2] = true;
                    }
                    else
                    {
                        enable[1] = true;
                        enable[2] = false;
                    }
                    // The auto-phase-shift and samples-per-symbol buttons are disabled in the
                    // analog set. enable[8] is set while captions stop at slot 7, so slot 8 is
                    // passed as an enabled button with null text; the definition needs at least
                    // nine entries.
                    enable[3] = false;
                    enable[4] = true;
                    enable[5] = false;
                    enable[6] = true;
                    enable[7] = true;
                    enable[8] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons, text, enable);
                }
                else if (curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
                {
                    // The digital branch mirrors the analog one, using
                    // DigitalDemodulationChartType for the chart name. It adds
                    // SymbolDisplayNumberOfDigitalDemodulation as caption 8, and slot 9 stays
                    // null.
                    Array chartTypes = Enum.GetValues(typeof(Constant.DigitalDemodulationChartType));
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons.Length];
                    text[0] = chartTypes.GetValue(curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation).ToString();
                    text[1] = curTSADongleCopied.VSA2017Para.StartFrequency;
                    text[2] = curTSADongleCopied.VSA2017Para.CenterFrequency;
                    text[3] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(curTSADongleCopied.VSA2017Para.AutoPhaseShift)];
                    text[4] = curTSADongleCopied.VSA2017Para.ShiftPhase;
                    text[5] = curTSADongleCopied.VSA2017Para.SamplesDividedBySymbol;
                    text[6] = curTSADongleCopied.VSA2017Para.SymbolRate;
                    text[7] = curTSADongleCopied.VSA2017Para.FramePeriod;
                    text[8] = curTSADongleCopied.VSA2017Para.SymbolDisplayNumberOfDigitalDemodulation;
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons.Length];
                    enable[0] = true;
                    // FrequencyOfDigitalDemodulationIsCenterFrequency decides which of start and
                    // centre frequency is editable. False enables start and true enables centre,
                    // so exactly one of the two is on.
                    if (DongleParameter.VSA2017.FrequencyOfDigitalDemodulationIsCenterFrequency(curTSADongleCopied) == false)
                    {
                        enable[1] = true;
                        enable[2] = false;
                    }
                    else
                    {
                        enable[2] = true;
                        enable[1] = false;
                    }
                    // All remaining digital setup buttons, up to slot 9, are enabled, so the
                    // definition needs at least ten entries.
                    enable[3] = true;
                    enable[4] = true;
                    enable[5] = true;
                    enable[6] = true;
                    enable[7] = true;
                    enable[8] = true;
                    enable[9] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新系统-预设

            else if (_PanelTitle == CustomizeButtons.AllButtons.SystemButtonsDescription[0])     //系统-预设
            {
                // Preset panel. Only caption 8 is set, from the form flag bLastSetting; captions 0
                // to 7 stay null. All nine buttons are enabled.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons.Length];
                text[8] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(bLastSetting)];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons.Length];
                enable[0] = true;
                enable[1] = true;
                enable[2] = true;
                enable[3] = true;
                enable[4] = true;
                enable[5] = true;
                enable[6] = true;
                enable[7] = true;
                enable[8] = true;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons, text,enable);
            }

            #endregion

            #region 刷新系统-保存配置

            else if (_PanelTitle == CustomizeButtons.AllButtons.SystemButtonsDescription[1])     //系统-保存配置
            {
                // Save-configuration panel. Caption 0 stays null. Caption 1 reflects bAllOption,
                // and captions 2 to 5 reflect the separate SaveOption flags for parameters,
                // markers, delta markers and limit lines. All six buttons are enabled.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons.Length];
                text[1] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(bAllOption)];
                text[2] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SaveOption.ParameterOption)];
                text[3] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SaveOption.MarksOption)];
                text[4] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SaveOption.DeltaMarksOption)];
                text[5] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(SaveOption.LimitLineOption)];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons.Length];
                enable[0] = true;
                enable[1] = true;
                enable[2] = true;
                enable[3] = true;
                enable[4] = true;
                enable[5] = true;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons, text,enable);
            }

            #endregion

            #region 刷新系统-记录

            else if (_PanelTitle == CustomizeButtons.AllButtons.SystemButtonsDescription[3])     //系统-记录
            {
                // Record panel. Caption 0 comes from bRecordSwitch, and caption 6 from
                // RecordSpeedDescriptionText at PlaySpeedIndex, which throws if the index is
                // outside that list. All seven enable flags are false, so every record button is
                // passed as disabled.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(bRecordSwitch)];
                text[6] = Constant.RecordSpeedDescriptionText[PlaySpeedIndex];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons.Length];
                enable[0] = false;
                enable[1] = false;
                enable[2] = false;
                enable[3] = false;
                enable[4] = false;
                enable[5] = false;
                enable[6] = false;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons, text,enable);
            }
            #endregion

            #region 刷新系统-通用设置

            else if (_PanelTitle == CustomizeButtons.AllButtons.SystemButtonsDescription[4])     //系统-通用设置
            {
                // General-settings panel, with a separate definition for each model and nothing
                // refreshed for any other model.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])        //2012P
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfTSA2012SecondFunctionButtons.Length];
                    // DensityEscapeFactorCoefficientIndex selects the caption from
                    // DensityDescription. The VSA2017 branch uses the same list with its own
                    // index.
                    text[0] = SpectrumAnalyzer.Density.DensityFunction.DensityDescription[curTSADongleCopied.TSA2012Para.DensityEscapeFactorCoefficientIndex];
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfTSA2012SecondFunctionButtons.Length];
                    enable[0] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfTSA2012SecondFunctionButtons, text, enable);
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongleCopied.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])        //2017S
                {
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons.Length];
                    // For the VSA2017 model, caption 0 stays null while button 0 is still enabled.
                    // Captions 1 to 3 show density, FrequencyOffset and AmplitudeOffset.
                    text[1] = SpectrumAnalyzer.Density.DensityFunction.DensityDescription[curTSADongleCopied.VSA2017Para.DensityEscapeFactorCoefficientIndex];
                    text[2] = curTSADongleCopied.VSA2017Para.FrequencyOffset;
                    text[3] = curTSADongleCopied.VSA2017Para.AmplitudeOffset;
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    enable[2] = true;
                    enable[3] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新系统-适配器

            else if (_PanelTitle == CustomizeButtons.AllButtons.SystemButtonsDescription[5])     //系统-适配器
            {
                // Adapter panel. It has no model check and always uses
                // TSA2012AdapterSecondFunctionButtons. Caption 0 reflects bRemote and caption 1
                // the serial port's PortName. Buttons 1 to 4 are enabled only while bRemote is
                // true.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons.Length];
                text[0] = CustomizeButtons.AllButtons.SwitchStatusText[Convert.ToInt32(bRemote)];
                text[1] = serialPort.PortName;
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons.Length];
                enable[0] = true;
                enable[1] = bRemote;
                enable[2] = bRemote;
                enable[3] = bRemote;
                enable[4] = bRemote;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons, text, enable);
            }

            #endregion

            #region 刷新设置轴

            else if (_PanelTitle == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons.Length-1].Description)
            {
                // Axis-setup panel, reached when the title equals the Description of the last
                // entry of VSA2017DigitalDemodulationSetupSecondFunctionButtons. As in the setup
                // panel, DemodulationMode alone picks the analog or digital chart family. Any
                // other mode leaves the panel unchanged.
                DongleParameter.TSADongleInfo curTSADongleCopied = curTSADongle;
                if (curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                {
                    Array chartTypes = Enum.GetValues(typeof(Constant.AnalogDemodulationChartType));
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons.Length];
                    text[0] = chartTypes.GetValue(curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation).ToString();
                    // Every axis value is read from the form's per-chart arrays at
                    // CurrentChartIndexOfDemodulation, the same index used for the chart name.
                    // Each of those arrays therefore needs an entry for every chart position.
                    text[1] = LeftAxisMaxValueOfAnalogDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[2] = LeftAxisIncrementOfAnalogDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[3] = LeftAxisGridPenCountOfAnalogDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[4] = BottomAxisMinValueOfAnalogDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[5] = BottomAxisIncrementOfAnalogDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[6] = BottomAxisGridPenCountOfAnalogDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    // In the analog family, the three bottom-axis buttons in slots 4 to 6 stay
                    // disabled. The left-axis buttons and slots 7 and 8 are enabled.
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons.Length];
                    enable[0] = true;
                    enable[1] = true;
                    enable[2] = true;
                    enable[3] = true;
                    enable[7] = true;
                    enable[8] = true;
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons, text, enable);
                }
                else if (curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK)
                    || curTSADongleCopied.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
                {
                    Array chartTypes = Enum.GetValues(typeof(Constant.DigitalDemodulationChartType));
                    object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons.Length];
                    text[0] = chartTypes.GetValue(curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation).ToString();
                    text[1] = LeftAxisMaxValueOfDigitalDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[2] = LeftAxisIncrementOfDigitalDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[3] = LeftAxisGridPenCountOfDigitalDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[4] = BottomAxisMinValueOfDigitalDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[5] = BottomAxisIncrementOfDigitalDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    text[6] = BottomAxisGridPenCountOfDigitalDemodulation[curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation];
                    bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons.Length];
                    // This test reads the field curTSADongle rather than the local. When the mode
                    // is not Null, the left-axis buttons and slots 7 and 8 are enabled; for Null
                    // every flag would stay false.
                    if (!(curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null)))
                    {
                        enable[0] = true;
                        enable[1] = true;
                        enable[2] = true;
                        enable[3] = true;
                        // The bottom-axis buttons are enabled only when the chart index equals
                        // DigitalDemodulationData.Constellation cast to int. For any other digital
                        // chart they stay disabled.
                        if (curTSADongleCopied.VSA2017Para.CurrentChartIndexOfDemodulation == (int)DigitalDemodulationData.Constellation)
                        {
                            enable[4] = true;
                            enable[5] = true;
                            enable[6] = true;
                        }
                        enable[7] = true;
                        enable[8] = true;
                    }
                    CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                    CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons, text, enable);
                }
            }

            #endregion

            #region 刷新峰值面板

            else if (_PanelTitle == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[5].Description)//峰值面板
            {
                // Peak panel, reached when the title equals the Description of
                // MarkerSecondFunctionButtons[5]. Captions show the current marker's name and, in
                // slot 4, its tracking mode from MarkerAutomaticTrackingFunctionDescription.
                // Captions 1 to 3 and 5 stay null.
                object[] text = new object[CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons.Length];
                text[0] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Name;
                text[4] = SpectrumAnalyzer.Marker.MarkFunction.MarkerAutomaticTrackingFunctionDescription[SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex];
                bool[] enable = new bool[CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons.Length];
                // Button 0 is always disabled. Buttons 1 to 3 are enabled only while
                // AutomaticTrackingFunctionIndex is 0, the same rule as buttons 3 and 4 of the
                // marker panel. Buttons 4 and 5 are always enabled.
                enable[0] = false;
                enable[1] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0;
                enable[2] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0;
                enable[3] = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0;
                enable[4] = true;
                enable[5] = true;
                CustomizeButtons.SecondFunctionButtons.Return_Second_Function_Button_Text(btnSecondFunction,
                CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons, text, enable);
            }

            #endregion
        }
    }
}
