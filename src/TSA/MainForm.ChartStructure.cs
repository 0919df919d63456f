/*
 * Builds and refreshes the spectrum chart, its waterfall chart and the demodulation charts for two
 * dongle models. Each method picks a model by comparing the product name from the serial number
 * with ProductName[0] or ProductName[1]. Update_Spectral_Analysis_TeeChart_Structure fills
 * FrequencyArray first, then builds axes whose tick labels index into it, then resets the display
 * area. TSA2012_Refresh_Form pushes new trace arrays into the chart series and rebuilds the marker
 * and measurement text blocks, the header, the subfooter and the waterfall. State is shared
 * through form fields such as FrequencyArray, UnitOffset, the active-series flags,
 * refreshWaterfall, SingleScanSwitchOn and bRecordReady.
 */
using System;
using System.Drawing;

// For DLL

using Common;
using CustomizeButtons;
using Protocol;

using DongleParameter;
using Unit;

using DSP;

using SpectrumAnalyzer;
using static SpectrumAnalyzer.ChannelPower.ChannelPowerFunction;
using SpectrumAnalyzer.Marker;
using SpectrumAnalyzer.Waterfall;
using SpectrumAnalyzer.Density;


namespace TSA
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Acts only in Normal mode; any other mode leaves every chart as it was. Each model branch
        /// sets a bottom axis from 0 to the point count, with Increment = (Maximum - 1 - Minimum) /
        /// 10. At each tick it adds a null point whose label text is the frequency at that index.
        /// It then repeats the same ticks as custom labels on the waterfall chart, so both charts
        /// line up.
        /// </summary>
        private void Create_Spectral_Analysis_TeeChart_Axis(AxTeeChart.AxTChart _TeeChart, Constant.SpectralAnalysisMode _TeeChartMode, DongleParameter.TSADongleInfo _TSADongle)
        {
            if (_TeeChartMode == Constant.SpectralAnalysisMode.Normal)
            {
                if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0] )
                {
                    // The start frequency is scaled by ten before Calculate_Frequency, and the
                    // result in startFrequency is what picks the display unit frequencyUnit, so it follows the
                    // adjusted start value rather than the raw setting.
                    ulong startFrequency = Convert.ToUInt64(_TSADongle.TSA2012Para.StartFrequency) * 10;
                    // Stop, center and span go into Calculate_Frequency by ref along with start,
                    // step and points, so any of them may come back changed; the code below uses
                    // the returned points.
                    ulong stopFrequency = 0;
                    ulong centerFrequency = 0;
                    ulong spanFrequency = 0xFFFFFFFF;
                    ulong step = Convert.ToUInt64(_TSADongle.TSA2012Para.Step);
                    uint points = _TSADongle.TSA2012Para.Points;
                    
                    DongleParameter.TSA2012.Calculate_Frequency(ref startFrequency, ref stopFrequency, ref centerFrequency, ref spanFrequency, ref step, ref points, DongleParameter.TSA2012.FrequencyBand);
                    
                    string frequencyUnit = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, startFrequency);
                    
                    // Example: an even count of 400 becomes 401, so the axis below runs 0..401.
                    if ((points % 2) != 1)//points必須為奇數
                        points++;

                    _TeeChart.Axis.Bottom.SetMinMax(0, points);
                    // Example: Maximum 401 gives Increment (401 - 1 - 0) / 10 = 40. The loop casts
                    // it to int and places ticks at 0, 40, ..., 400, which is eleven labels.
                    _TeeChart.Axis.Bottom.Increment = (_TeeChart.Axis.Bottom.Maximum - 1 - _TeeChart.Axis.Bottom.Minimum) / 10;

                    // Series 0 only carries tick labels; clearing it first keeps labels from an
                    // earlier layout from piling up.
                    _TeeChart.Series(0).Clear();
                    // Label ticks sit at every Increment along the bottom axis, so with Maximum =
                    // points the last tick reads FrequencyArray[points]; FrequencyArray must hold
                    // at least points + 1 entries or this lookup throws.
                    for (int i = (int)_TeeChart.Axis.Bottom.Minimum ; i <= (int)_TeeChart.Axis.Bottom.Maximum ; i += (int)_TeeChart.Axis.Bottom.Increment)
                        _TeeChart.Series(0).AddNullXY(i, 0, Convert.ToString(UnitConversion.ReturnValueWithUnit(Convert.ToDouble(FrequencyArray[i]), frequencyUnit)));

                    _TeeChart.Axis.Bottom.Title.Caption = Constant.SpectralAnalysisAxisTitle[1] + "[" + frequencyUnit + "]";

                    double tmpMax = 0;

                    // With an empty AmplitudeArray the top of the scale stays 0. Otherwise the
                    // Amplitude setting is used directly as an index into the array.
                    if(DongleParameter.TSA2012.AmplitudeArray.Count != 0)
                    {
                        tmpMax = DongleParameter.TSA2012.AmplitudeArray[_TSADongle.TSA2012Para.Amplitude];
                    }
                    
                    // UnitOffset is the gap between the top of the scale and the value returned
                    // for the current setting. Example: tmpMax -20 and a returned -30 give an
                    // offset of 10.
                    UnitOffset = tmpMax - DongleParameter.TSA2012.Return_Amplitude_Value(_TSADongle);  
                
                    // The left axis always shows 80 units below the top in steps of 10, eight
                    // divisions. Example: tmpMax -20 gives -100..-20.
                    _TeeChart.Axis.Left.SetMinMax(tmpMax - 80, tmpMax);
                    _TeeChart.Axis.Left.Increment = 10.0;
                    // The subheader shows the top of the left axis with at most two decimals,
                    // followed by the amplitude unit chosen by AmplitudeUnitIndex.
                    _TeeChart.SubHeader.Text.set_Item(0, Constant.SpectralAnalysisAxisTitle[0] + _TeeChart.Axis.Left.Maximum.ToString("0.##") + " [" + UnitConversion.AmplitudeUnit[_TSADongle.TSA2012Para.AmplitudeUnitIndex] + "]");

                    //---------------------配置瀑布系列圖形區背景座標軸大小-------------
                    tchWaterfallSpectralAnalysis.Axis.Bottom.SetMinMax(0, points);
                    tchWaterfallSpectralAnalysis.Axis.Bottom.Increment = (tchWaterfallSpectralAnalysis.Axis.Bottom.Maximum - 1 - tchWaterfallSpectralAnalysis.Axis.Bottom.Minimum) / 10;
                    // The waterfall chart uses its axis label list, not null points, so the old
                    // list is cleared before the new ticks are added.
                    tchWaterfallSpectralAnalysis.Axis.Bottom.Labels.Clear();
                    
                    for (int i = (int)tchWaterfallSpectralAnalysis.Axis.Bottom.Minimum ; i <= (int)tchWaterfallSpectralAnalysis.Axis.Bottom.Maximum ; i += (int)tchWaterfallSpectralAnalysis.Axis.Bottom.Increment)
                    {
                        tchWaterfallSpectralAnalysis.Axis.Bottom.Labels.Add(i, Convert.ToString(UnitConversion.ReturnValueWithUnit(Convert.ToDouble(FrequencyArray[i]), frequencyUnit)));
                        // Copies the font size from the main chart's bottom labels so both charts'
                        // labels match.
                        tchWaterfallSpectralAnalysis.Axis.Bottom.Labels[tchWaterfallSpectralAnalysis.Axis.Bottom.Labels.Count() - 1].Font.Size = tchSpectralAnalysis.Axis.Bottom.Labels.Font.Size;
                    }

                    tchWaterfallSpectralAnalysis.Axis.Bottom.Title.Caption = Constant.SpectralAnalysisAxisTitle[1] + "[" + frequencyUnit + "]";
                    //---------------------配置瀑布系列圖形區背景座標軸大小-------------
                }
                else if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1] )
                {
                    // Unlike the first model, the unit here is chosen from the raw StartFrequency,
                    // with no scaling.
                    string frequencyUnit = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, _TSADongle.VSA2017Para.StartFrequency);

                    int tmpDisplayPoints = 0;
                    // In PLL working mode the axis length comes from ptlTxPoints; in any other
                    // mode it uses the fixed FFTDisplayPoints.
                    if (_TSADongle.VSA2017Para.DongleWorkingMode == Convert.ToInt32(DongleParameter.VSA2017.DongleWorkingMode.PLL))
                        tmpDisplayPoints = _TSADongle.VSA2017Para.ptlTxPoints;
                    else
                        tmpDisplayPoints = DongleParameter.VSA2017.FFTDisplayPoints;

                    _TeeChart.Axis.Bottom.SetMinMax(0, tmpDisplayPoints);
                    _TeeChart.Axis.Bottom.Increment = (_TeeChart.Axis.Bottom.Maximum - 1 - _TeeChart.Axis.Bottom.Minimum) / 10;

                    _TeeChart.Series(0).Clear();
                    // Labels are precomputed once with the tick increment and indexed by axis
                    // position i. The same array feeds both this chart and the waterfall loop
                    // below.
                    string[] strFreq = Create_Frequency_Label(FrequencyArray, frequencyUnit, Convert.ToInt32(_TeeChart.Axis.Bottom.Increment));
                    for (int i = (int)_TeeChart.Axis.Bottom.Minimum ; i <= (int)_TeeChart.Axis.Bottom.Maximum ; i += (int)_TeeChart.Axis.Bottom.Increment)
                        _TeeChart.Series(0).AddNullXY(i, 0, strFreq[i]);

                    _TeeChart.Axis.Bottom.Title.Caption = Constant.SpectralAnalysisAxisTitle[1] + "[" + frequencyUnit + "]";
                    
                    //---------------------配置瀑布系列圖形區背景座標軸大小-------------
                    tchWaterfallSpectralAnalysis.Axis.Bottom.SetMinMax(0, tmpDisplayPoints);
                    tchWaterfallSpectralAnalysis.Axis.Bottom.Increment = (tchWaterfallSpectralAnalysis.Axis.Bottom.Maximum - 1 - tchWaterfallSpectralAnalysis.Axis.Bottom.Minimum) / 10;
                    tchWaterfallSpectralAnalysis.Axis.Bottom.Labels.Clear();

                    for (int i = (int)tchWaterfallSpectralAnalysis.Axis.Bottom.Minimum ; i <= (int)tchWaterfallSpectralAnalysis.Axis.Bottom.Maximum ; i += (int)tchWaterfallSpectralAnalysis.Axis.Bottom.Increment)
                    {
                        tchWaterfallSpectralAnalysis.Axis.Bottom.Labels.Add(i, strFreq[i]);
                        tchWaterfallSpectralAnalysis.Axis.Bottom.Labels[tchWaterfallSpectralAnalysis.Axis.Bottom.Labels.Count() - 1].Font.Size = tchSpectralAnalysis.Axis.Bottom.Labels.Font.Size;
                    }

                    tchWaterfallSpectralAnalysis.Axis.Bottom.Title.Caption = Constant.SpectralAnalysisAxisTitle[1] + "[" + frequencyUnit + "]";
                    //---------------------配置瀑布系列圖形區背景座標軸大小-------------

                    Set_Spectral_Analysis_Left_Axis(_TeeChart, _TSADongle);

                    // The chart is raised only when no demodulation is selected. If the waterfall
                    // is active it is raised afterwards, so it ends up on top of the spectrum
                    // chart.
                    if (_TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null))
                    {
                        _TeeChart.Parent.BringToFront();

                        if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Waterfall)])
                            tchWaterfallSpectralAnalysis.BringToFront();
                    }
                }
            }
        }

        /// <summary>
        /// Acts only for the second model. The group tests read _TSADongle, while the model check
        /// and the per-mode branches read curTSADongle. Analog modes (AM, FM, PM) get fixed
        /// time-based axes with ms/Div labels. Digital modes delegate to
        /// Set_Digital_Demodulation_Diagram_Axis for each diagram. Any other mode changes only the
        /// caption.
        /// </summary>
        private void Create_Demodulation_TeeChart_Axis(DongleParameter.TSADongleInfo _TSADongle)
        {
            if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1] )
            {
                // The caption is reset here so that only the FM branch below leaves "Hz" on the
                // axis.
                tchAnalogDemodulationData.Axis.Left.Title.Caption = string.Empty;
                if (_TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM) || _TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM) || _TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                {
                    if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM))
                    {
                        // AM uses 0..20000 in steps of 2500, eight divisions, on both charts.
                        tchIQRawData.Axis.Left.SetMinMax(0, 20000);
                        tchIQRawData.Axis.Left.Increment = 2500;
                        tchAnalogDemodulationData.Axis.Left.SetMinMax(0, 20000);
                        tchAnalogDemodulationData.Axis.Left.Increment = 2500;
                    }
                    else if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                    {
                        tchIQRawData.Axis.Left.SetMinMax(-10000, 10000);
                        tchIQRawData.Axis.Left.Increment = 2500;
                        // Example: if Get_MsDiv_Value returned 1000, Hz_Div_Value would be
                        // 10000000 / 1000 = 10000. The axis would then span -10000..10000 with an
                        // increment of 10000 / 4 = 2500, using integer division.
                        uint Hz_Div_Value = Convert.ToUInt32(10000000/(DongleParameter.VSA2017.Get_MsDiv_Value(curTSADongle.VSA2017Para.SymbolRate, 10)));
                        tchAnalogDemodulationData.Axis.Left.SetMinMax(-Hz_Div_Value, Hz_Div_Value);
                        tchAnalogDemodulationData.Axis.Left.Increment = Hz_Div_Value/4;
                        // The FM demodulation coefficient is set to the same value as the axis
                        // limit, so the demodulated values are scaled to this axis.
                        DSP.VSA2017.CoefficientOfFMDemodulation = Convert.ToDouble((Hz_Div_Value));
                        tchAnalogDemodulationData.Axis.Left.Title.Caption = "Hz";
                    }
                    else if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM))
                    {
                        // PM uses -200..200 in steps of 50 on both charts.
                        tchIQRawData.Axis.Left.SetMinMax(-200, 200);
                        tchIQRawData.Axis.Left.Increment = 50;
                        tchAnalogDemodulationData.Axis.Left.SetMinMax(-200, 200);
                        tchAnalogDemodulationData.Axis.Left.Increment = 50;
                    }

                    tchIQRawData.Footer.Text.Clear();
                    tchIQRawData.Footer.Text.Add("ms/Div");
                    // talText makes the bottom axis show the text of the null points added below
                    // instead of numeric positions.
                    tchIQRawData.Axis.Bottom.Labels.Style = TeeChart.EAxisLabelStyle.talText;

                    tchAnalogDemodulationData.Footer.Text.Clear();
                    tchAnalogDemodulationData.Footer.Text.Add("ms/Div");

                    // 0..1000 in steps of 100 gives exactly eleven ticks, which matches the eleven
                    // entries in tmpMsLabelArray. Changing the range or the step without resizing
                    // that array would overrun tmpIndex.
                    tchIQRawData.Axis.Bottom.SetMinMax(0, 1000);
                    tchIQRawData.Axis.Bottom.Increment = 100;
                    tchAnalogDemodulationData.Axis.Bottom.SetMinMax(0, 1000);
                    tchAnalogDemodulationData.Axis.Bottom.Increment = 100;
	
                    // Label k reads k times the per-division value in Get_MsDiv_Value / 1000,
                    // rounded to two decimals. Example: 0.5 per division gives "0", "0.5", ...,
                    // "5".
                    double tmpMs_Div_Value = (DongleParameter.VSA2017.Get_MsDiv_Value(curTSADongle.VSA2017Para.SymbolRate, 10))/1000;
                    string[] tmpMsLabelArray = new string[11];
                    for (int i=0; i<11;i++)
                        tmpMsLabelArray[i] = Convert.ToString(Math.Round(tmpMs_Div_Value*i, 2));
                    int tmpIndex = 0;

                    // Series 2 of the IQ chart and series 1 of the analog chart carry only these
                    // tick labels, so each is cleared before labels are added.
                    tchIQRawData.Series(2).Clear();
                    for (int i = (int)tchIQRawData.Axis.Bottom.Minimum ; i <= (int)tchIQRawData.Axis.Bottom.Maximum ; i += (int)tchIQRawData.Axis.Bottom.Increment)
                        tchIQRawData.Series(2).AddNullXY(i, 0, tmpMsLabelArray[tmpIndex++]);

                    tchAnalogDemodulationData.Series(1).Clear();
                    tmpIndex = 0;
                    for (int i = (int)tchAnalogDemodulationData.Axis.Bottom.Minimum ; i <= (int)tchAnalogDemodulationData.Axis.Bottom.Maximum ; i += (int)tchAnalogDemodulationData.Axis.Bottom.Increment)
                        tchAnalogDemodulationData.Series(1).AddNullXY(i, 0, tmpMsLabelArray[tmpIndex++]);

                    tchAnalogDemodulationData.Parent.BringToFront();
                }
                else if (_TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK) || _TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK) || _TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK) || _TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK) || _TSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
                {
                    tchIQRawData.Footer.Text.Clear();
                    // Clearing the footer and switching back to talValue removes the ms/Div text
                    // and the time labels left by an analog mode.
                    tchIQRawData.Axis.Bottom.Labels.Style = TeeChart.EAxisLabelStyle.talValue;

                    // The diagram setter reads per-diagram settings from the shared arrays indexed
                    // by DigitalDemodulationData. The Eye entries are filled just before its call,
                    // so that order must stay.
                    Set_Digital_Demodulation_Diagram_Axis(tchIQRawData, (int)DigitalDemodulationData.RawData);
                    Set_Digital_Demodulation_Diagram_Axis(tchIQPhaseShift, (int)DigitalDemodulationData.PhaseShift);
                    Set_Digital_Demodulation_Diagram_Axis(tchEVM, (int)DigitalDemodulationData.EVM);

                    BottomAxisMinValueOfDigitalDemodulation[(int)DigitalDemodulationData.Eye] = 0;
                    BottomAxisIncrementOfDigitalDemodulation[(int)DigitalDemodulationData.Eye] = 10;
                    // The number of grid lines is the symbol count divided by the 10-symbol step,
                    // after subtracting the minimum of 0. Example: 100 symbols give 10.
                    BottomAxisGridPenCountOfDigitalDemodulation[(int)DigitalDemodulationData.Eye] = (_TSADongle.VSA2017Para.SymbolDisplayNumberOfDigitalDemodulation - BottomAxisMinValueOfDigitalDemodulation[(int)DigitalDemodulationData.Eye]) / BottomAxisIncrementOfDigitalDemodulation[(int)DigitalDemodulationData.Eye];

                    Set_Digital_Demodulation_Diagram_Axis(tchEye, (int)DigitalDemodulationData.Eye);
                    Set_Digital_Demodulation_Diagram_Axis(tchConstellation, (int)DigitalDemodulationData.Constellation);

                    // Clears every eye series from 0 up to EyeChartSeriesMaxValue - 1, so traces
                    // from an earlier symbol layout do not remain.
                    for (int i = 0 ; i < Constant.EyeChartSeriesMaxValue ; i ++)
                    {
                        tchEye.Series(i).Clear();
                    }

                    tchEVM.Parent.BringToFront();
                }
            }
        }

        /// <summary>
        /// Order matters: the axis builder indexes FrequencyArray for its labels, so the array must
        /// be rebuilt first. The display area is reset last, against the new axes.
        /// </summary>
        private void Update_Spectral_Analysis_TeeChart_Structure(AxTeeChart.AxTChart _TeeChart, Constant.SpectralAnalysisMode _TeeChartMode, DongleParameter.TSADongleInfo _TSADongle)
        {
            Create_Frequency_Array(_TSADongle);

            Create_Spectral_Analysis_TeeChart_Axis(_TeeChart, _TeeChartMode, _TSADongle);

            Spectral_Analysis_TeeChart_DisplayArea_Initialize(_TeeChart);
        }

        /// <summary>
        /// Maps channel seq (0-based) out of _amount channels to a slot offset from the block's
        /// first series. The center channel gets 0, and the others are spread over the following
        /// slots. Any amount other than 1, 3, 5 or 7, or an offset outside its range, returns 9.
        /// </summary>
        private int Get_ChannelPower_DisplayArea_Offset(int _seq, int _amount)
        {
            // Centers the index: with _amount 5, seq 0..4 gives offsets -2..2.
            int offset = _seq - (_amount - 1) / 2;

            if (_amount == 7)
            {
                // For seven channels, positive offsets k map to slot k and negative offsets -k map
                // to slot k + 4. Slot 4 stays unused.
                if (offset == 0)
                    return 0;
                else if (offset == -1)
                    return 5;
                else if (offset == 1)
                    return 1;
                else if (offset == -2)
                    return 6;
                else if (offset == 2)
                    return 2;
                else if (offset == -3)
                    return 7;
                else if (offset == 3)
                    return 3;
            }
            else if (_amount == 5)
            {
                // For five channels, the slots interleave: +1 goes to 1, -1 to 2, +2 to 3 and -2
                // to 4. Example: seq 1 gives offset -1 and slot 2.
                if (offset == 0)
                    return 0;
                else if (offset == -1)
                    return 2;
                else if (offset == 1)
                    return 1;
                else if (offset == -2)
                    return 4;
                else if (offset == 2)
                    return 3;
            }
            else if (_amount == 3)
            {
                // For three channels, +1 goes to slot 1 and -1 to slot 2.
                if (offset == 0)
                    return 0;
                else if (offset == -1)
                    return 2;
                else if (offset == 1)
                    return 1;
            }
            else if (_amount == 1)
            {
                if (offset == 0)
                    return 0;
            }

            // impossible
            return 9;
        }

        /// <summary>
        /// Rebuilds the text blocks drawn by shape series from index 9 upward. Markers use series 9
        /// onward, delta markers start at 14, and channel power and OBW start at 19, or at 9 when
        /// nothing came before them. The Mark_Display_Area_Seq value doubles as a flag: any value
        /// other than 9 means an earlier block was written. maxLen keeps the widest string per
        /// column, and these widths size the areas passed to Locate_TeeChart_DisplayArea.
        /// </summary>
        private void Update_Spectral_Analysis_TeeChart_Display_Area()
        {
            Spectral_Analysis_TeeChart_DisplayArea_Initialize(tchSpectralAnalysis);
            
            if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Density)])
            { 
                // When the density view is active, the display area is only reset and no text is
                // drawn.
                return;
            }

            //---------------------配置顯示區域，目前總共有四行空間可以使用，每一行的字數依序儲存在maxLen裡頭----------------
            int[] maxLen = new int[4];
            //---------------------配置顯示區域，目前總共有四行空間可以使用，每一行的字數依序儲存在maxLen裡頭----------------

            int Mark_Display_Area_Seq = 9;//Mark顯示區第一行index

	        string tmpMarkString = Get_Marks_Infomation_String();//取出Mark相關字串
	        if (tmpMarkString != string.Empty)
            {
		        // Records are split on the first character of SeparatorString, and each record
		        // holds '#'-separated fields. Fields 0 to 2 are display lines and field 3 is a
		        // trace number.
		        string[] markRecords = tmpMarkString.Split(Common.Constant.SeparatorString.ToCharArray()[0]);
                foreach (string markRecord in markRecords)
                {
			        string[] markFields = markRecord.Split('#');
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(markFields[0]);
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(markFields[1]);
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(markFields[2]);
                    // Column 0 width is the longest of the three lines over all markers.
                    maxLen[0] = Math.Max(maxLen[0], Math.Max(Math.Max(markFields[0].Length, markFields[1].Length), markFields[2].Length));

                    // The trace number is mapped to a chart series index so the text takes the
                    // color of its trace.
                    int markSeriesIndex = Get_tchSpectralAnalysis_Series_Index(Convert.ToInt32(markFields[3]));
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Font.Color = tchSpectralAnalysis.Series(markSeriesIndex).Color;
		            Mark_Display_Area_Seq ++;
                }
        		// After any markers, delta markers start at 14 however many marker rows were
        		// written.
        		Mark_Display_Area_Seq = 14;//Delta Mark顯示區第一行index
	        }

	        // If there were no markers, the base is still 9, so delta markers go to series 9
	        // onward. Their width is still kept in maxLen[1].
	        string tmpDeltaMarkString = Get_DeltaMarks_Infomation_String();//取出Delta Mark相關字串
	        if (tmpDeltaMarkString != string.Empty)
            {
		        string[] deltaMarkRecords = tmpDeltaMarkString.Split(Common.Constant.SeparatorString.ToCharArray()[0]);
                foreach (string deltaMarkRecord in deltaMarkRecords)
                {
			        string[] deltaMarkFields = deltaMarkRecord.Split('#');
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(deltaMarkFields[0]);
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(deltaMarkFields[1]);
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(deltaMarkFields[2]);
                    maxLen[1] = Math.Max(maxLen[1], Math.Max(Math.Max(deltaMarkFields[0].Length, deltaMarkFields[1].Length), deltaMarkFields[2].Length));

                    int markSeriesIndex = Get_tchSpectralAnalysis_Series_Index(Convert.ToInt32(deltaMarkFields[3]));
                    tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Font.Color = tchSpectralAnalysis.Series(markSeriesIndex).Color;
		            Mark_Display_Area_Seq ++;
                }
        		Mark_Display_Area_Seq = 14;//Others of Mark顯示區第一行index
	        }


            int tmpCPIndex = 0 ;
            if (ChannelPower.Value.Count != 0)
            {
                // If markers or delta markers were shown, the channel power block starts at 19.
                // Otherwise it stays at 9.
                if (Mark_Display_Area_Seq != 9)
                    Mark_Display_Area_Seq = 19;
                int maxLen_CP = 0;
                string channelText = string.Empty;

                for (int i = 0; i < ChannelPower.Value.Count; i++)
                {
                    // Example: three channels with base 19 place channel 0 at 21, channel 1 at 19
                    // and channel 2 at 20.
                    tmpCPIndex = Mark_Display_Area_Seq + Get_ChannelPower_DisplayArea_Offset(i, ChannelPower.Value.Count);

                    // Names are relative to the center. Three channels are labeled Channel-1,
                    // Channel0 and Channel1.
                    channelText = "Channel" + (i - ((ChannelPower.Value.Count - 1) / 2)).ToString();
                    tchSpectralAnalysis.Series(tmpCPIndex).asShape.Text.Add(channelText);
                    maxLen_CP = Math.Max(maxLen_CP, channelText.Length);

                    channelText = "P: " + ChannelPower.Value[i].ToString("0.00");
                    tchSpectralAnalysis.Series(tmpCPIndex).asShape.Text.Add(channelText);
                    maxLen_CP = Math.Max(maxLen_CP, channelText.Length);

                    tchSpectralAnalysis.Series(tmpCPIndex).asShape.Font.Color = tchSpectralAnalysis.Series(Get_tchSpectralAnalysis_Series_Index(ChannelPower.SeriesIndex)).Color;
                }

                // The width of the channel power block replaces, rather than combines with, two
                // column widths. These are columns 2 and 3 after markers, or columns 0 and 1 when
                // it starts at 9.
                if (Mark_Display_Area_Seq != 9)
                {
                    maxLen[2] = maxLen_CP;
                    maxLen[3] = maxLen_CP;
                }
                else
                {
                    maxLen[0] = maxLen_CP;
                    maxLen[1] = maxLen_CP;
                }

                // The base moves 10 past the channel power block, to 19 or 29, so it is no longer
                // 9 afterwards.
                Mark_Display_Area_Seq = Mark_Display_Area_Seq + 10;
            }
            
            if (OccupiedBandwidthIsEnable())
            {
                // Any base other than 9 is reset to 19 here. After markers or channel power, the
                // OBW line therefore goes to series 19; with nothing before it, it goes to 9.
                if (Mark_Display_Area_Seq != 9)
                    Mark_Display_Area_Seq = 19;

                // Bandwidth is the difference between the frequencies at the two OBW coordinate
                // indexes, index 1 minus index 0.
                double bandwidth = FrequencyArray[SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[1]] - FrequencyArray[SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[0]];
                // For the second model, the difference is divided by FrequencyResolutionRatio
                // before a unit is chosen.
                if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
                    bandwidth = bandwidth/DongleParameter.VSA2017.FrequencyResolutionRatio;
                string units = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, bandwidth);
                string tmpOBWString = "OBW: " + UnitConversion.ReturnValueWithUnit(bandwidth, units) + units;
                tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Text.Add(tmpOBWString);

                int maxLen_OBW = tmpOBWString.Length;
                // The OBW text is colored like the trace its measurement belongs to.
                tchSpectralAnalysis.Series(Mark_Display_Area_Seq).asShape.Font.Color = tchSpectralAnalysis.Series(Get_tchSpectralAnalysis_Series_Index(SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex)).Color;

                if (Mark_Display_Area_Seq != 9)
                {
                    maxLen[2] = maxLen_OBW;
                    maxLen[3] = maxLen_OBW;
                }
                else
                {
                    maxLen[0] = maxLen_OBW;
                    maxLen[1] = maxLen_OBW;
                }
            }

            //-------------配置每一行的作圖區域大小-------------
            Size[] Mark_Display_Area_Total_Delta = new Size[maxLen.Length];
            for (int i = 0 ; i < Mark_Display_Area_Total_Delta.Length ; i ++)
            {
                // Width is Bottom.Increment × characters / 10 and height is one Left.Increment.
                // Example: Increment 40 and 15 characters give 60 by one left-axis step.
                Mark_Display_Area_Total_Delta[i] = new Size(Convert.ToInt32(tchSpectralAnalysis.Axis.Bottom.Increment * maxLen[i] / 10), Convert.ToInt32(tchSpectralAnalysis.Axis.Left.Increment));
            }
            //-------------配置每一行的作圖區域大小-------------
                
            Locate_TeeChart_DisplayArea(tchSpectralAnalysis, Mark_Display_Area_Total_Delta);
        }

        /// <summary>
        /// The header is always cleared and is refilled only while a limit-line failure string is
        /// present.
        /// </summary>
        private void Update_Header_Text()
        {
            tchSpectralAnalysis.Header.Text.Clear();
            if (LimitLineFailInfoString != string.Empty)
            {
                tchSpectralAnalysis.Header.Text.Add(LimitLineFailInfoString);
	        }
        }

        /// <summary>
        /// The subfooter holds two lines: marker information, then the dongle information panel.
        /// </summary>
        private void Update_SubFooter_Text()
        {
            tchSpectralAnalysis.SubFooter.Text.Clear();
            tchSpectralAnalysis.SubFooter.Text.Add(MarkFunction.Return_Marker_Information_String(MarkFunction.MarkerOfSpectrumAnalyzer));
            tchSpectralAnalysis.SubFooter.Text.Add(Get_Dongle_Information_Panel_String());
        }

        /// <summary>
        /// Redraws the first model's traces only in continuous mode (ScanMode 0), or in mode 1 when
        /// single-scan is switched on. The switch is cleared so that a single scan draws once.
        /// After the traces it refreshes the density grid, OBW lines, text areas, header,
        /// subfooter, sweep time and waterfall. Finally it sets bRecordReady when a full sweep has
        /// ended or the dongle is not running.
        /// </summary>
        private void TSA2012_Refresh_Form(int _ID)
        {
            if(curTSADongle.TSA2012Para.ScanMode == 0 || (curTSADongle.TSA2012Para.ScanMode == 1 && SingleScanSwitchOn == true))
            {
                SingleScanSwitchOn = false;
                
                // Raw, average and max traces go to the Raw series and series 3 and 4, each with
                // DataArrayMaxLength values. Missing.Value leaves out the optional argument.
                tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw).AddArray(DataArrayMaxLength, dblRawData, System.Reflection.Missing.Value);
                tchSpectralAnalysis.Series(3).AddArray(DataArrayMaxLength, dblAverageData, System.Reflection.Missing.Value);
                tchSpectralAnalysis.Series(4).AddArray(DataArrayMaxLength, dblMaxData, System.Reflection.Missing.Value);
                
                if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Density)])
                {
                    // The Y values must be assigned before the three density arrays are passed to
                    // the color grid.
                    DensityFunction.Assign_to_yDensityObject();
                    tchSpectralAnalysis.Series((int)(SpectralAnalysisNormalSeries.Density)).asColorGrid.AddArrayXYZ(DensityFunction.xDensityObject, DensityFunction.yDensityObject, DensityFunction.zDensityObject);
                }

                if (OccupiedBandwidthIsEnable())
                {
                    // The last two series are the OBW edge lines. Setting X0 equal to X1 makes
                    // each one vertical at its coordinate index.
                    tchSpectralAnalysis.Series(tchSpectralAnalysis.SeriesCount - 1).asShape.X0 = SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[0];
                    tchSpectralAnalysis.Series(tchSpectralAnalysis.SeriesCount - 1).asShape.X1 = SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[0];
                    tchSpectralAnalysis.Series(tchSpectralAnalysis.SeriesCount - 2).asShape.X0 = SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[1];
                    tchSpectralAnalysis.Series(tchSpectralAnalysis.SeriesCount - 2).asShape.X1 = SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[1];
                }
		
		        //----------------更新Spectral_Analysis_TeeChart的顯示區域部分---------------
                Update_Spectral_Analysis_TeeChart_Display_Area();
		        //----------------更新Spectral_Analysis_TeeChart的顯示區域部分---------------

		        //----------------更新Spectral_Analysis_TeeChart的Header文字---------------
                    Update_Header_Text();
		        //----------------更新Spectral_Analysis_TeeChart的Header文字---------------
                                
                //--------------更新Spectral_Analysis_TeeChart的SubFooter文字---------------
                Update_SubFooter_Text();
                //--------------更新Spectral_Analysis_TeeChart的SubFooter文字---------------
                
                uint tmpPoint = Protocol.TSA2012.Get_Actual_Points(curTSADongle.TSA2012Para.Points);
                // sweepTime stays 0 unless updated below, and that 0 is what the waterfall labels
                // receive.
                ulong sweepTime = 0;
                // uint minus int is evaluated as long, so a larger _ID gives a negative value,
                // which also passes. Example: 401 points and _ID 350 give 51, so the time is
                // updated; _ID 0 gives 401, so it is not.
                if ((tmpPoint - _ID) <= 61)
                    sweepTime = Update_Sweep_Time();

                if(SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Waterfall)])
                {
                    // The flag is consumed here, so the waterfall redraws once per request, not on
                    // every refresh.
                    if(refreshWaterfall)
                    {
                        refreshWaterfall = false;
                        // The waterfall arrays must be assigned before AddArrayXYZ reads them.
                        WaterfallFunction.Assign_to_WaterfallObject();

                        // Only the first model relabels the waterfall's left axis and shows a
                        // reference level.
                        if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0] )
                        {
                            string[] leftAxisLabels = new string[9];
                            string refLevel = string.Empty;
                            WaterfallFunction.Make_Left_Axis_Labels(sweepTime, ref leftAxisLabels, ref refLevel);

                            tchWaterfallSpectralAnalysis.SubHeader.Text.Clear();
                            tchWaterfallSpectralAnalysis.SubHeader.Text.Add("Ref: " + refLevel);

                            // 0..80 in steps of 10 gives nine positions, one for each entry of
                            // leftAxisLabels.
                            tchWaterfallSpectralAnalysis.Axis.Left.SetMinMax(0, 80);
                            tchWaterfallSpectralAnalysis.Axis.Left.Increment = 10.0;
                            tchWaterfallSpectralAnalysis.Axis.Left.Labels.Clear();
                        
                            for (int i = 0 ; i < leftAxisLabels.Length ; i ++)
                            {
                                // Positions use the main chart's left increment, which the axis
                                // builder sets to 10, so the labels land on the 0..80 ticks above.
                                tchWaterfallSpectralAnalysis.Axis.Left.Labels.Add(i * tchSpectralAnalysis.Axis.Left.Increment, leftAxisLabels[i]);
                                tchWaterfallSpectralAnalysis.Axis.Left.Labels[tchWaterfallSpectralAnalysis.Axis.Left.Labels.Count() - 1].Font.Size = tchSpectralAnalysis.Axis.Left.Labels.Font.Size;
                            }
                        }

                        tchWaterfallSpectralAnalysis.Series(0).asColorGrid.AddArrayXYZ(WaterfallFunction.xWaterfallObject, WaterfallFunction.yWaterfallObject, WaterfallFunction.zWaterfallObject);
                    }
                }

                // Recording becomes ready when a full-length frame ends with _ID 0, or at any
                // refresh while the dongle is not running.
                if ((DataArrayMaxLength == tmpPoint && _ID == 0) || !curTSADongle.TSA2012Para.Run)
                {
                    bRecordReady = true;
                }
            }
        }
    }
}
