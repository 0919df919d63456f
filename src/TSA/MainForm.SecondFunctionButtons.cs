/*
 * Dispatches clicks on the form's second-function buttons. Buttons tagged as text-box or combo-box
 * inputs open an input control. All other buttons are matched by the ID in their
 * SecondFunctionButtonInfo tag against the tables in SecondFunctionButtonsDefine. Each branch
 * edits shared state: the current dongle's VSA2017 or TSA2012 parameters, markers, reference and
 * limit lines, occupied bandwidth, channel power, playback and save options. It also raises local
 * flags. Those flags drive a fixed tail: refresh the master switch text, redraw the button panel,
 * redraw the chart's mark areas, and send the parameters to the dongle. Many branches act only for
 * the product named by the dongle's serial number.
 */
using CustomizeButtons;
using Common;
using DeviceManagement;
using System;
using System.Windows.Forms;

namespace TSA
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Click handler shared by every second-function button. The sender is cast to Button, and
        /// its Tag must hold a SecondFunctionButtonInfo, or the casts throw. The handler only
        /// changes state and sets flags. Redrawing and sending the command to the dongle are left
        /// to the block at the end, so a branch that changes dongle parameters must set
        /// bIsStillCommand, or the device keeps its old settings.
        /// </summary>
        private void btnSecondFunction_Click(object sender, System.EventArgs e)
        {
            // Set by branches that changed curTSADongle parameters. At the end it makes
            // Send_Command_Process push the whole current parameter set to the device.
            bool bIsStillCommand = false;
            // Set by branches that change what is drawn on the chart (markers, reference line,
            // peaks). At the end it calls Update_Spectral_Analysis_TeeChart_Display_Area.
            bool bIsMarksDrawArea = false;
            // Set by branches whose button captions or on/off states change. At the end it
            // rebuilds the button panel from the panel's Tag.
            bool bIsSecondFunctionDrawArea = false;
            // Set only by the preset branches. It makes the last system button's caption be
            // recomputed from the newly loaded dongle state.
            bool bIsAfterPreset = false;

            // Any text box or combo box left open by an earlier button is hidden first. That way a
            // new click never leaves a stale input control on screen, including when the new click
            // opens another one.
            Set_Input_Controls_Invisible();

            // Input-style buttons are sorted out by their ButtonFunction before any ID comparison.
            // Only buttons that are neither TextBox nor ComboBox reach the ID dispatch below.
            if (((SecondFunctionButtonInfo)((System.Windows.Forms.Button)sender).Tag).ButtonFunction == SecondFunctionButtonInfo.Function.TextBox)
            {
                Open_Input_TextBox(((System.Windows.Forms.Button)sender));
            }
            else if (((SecondFunctionButtonInfo)((System.Windows.Forms.Button)sender).Tag).ButtonFunction == SecondFunctionButtonInfo.Function.ComboBox)
            {
                Open_Input_ComboBox(((System.Windows.Forms.Button)sender));
            }
            else
            {
                // The ID is compared against fixed positions in the SecondFunctionButtonsDefine
                // tables. The first equal entry in this if/else chain wins, so the order of the
                // branches matters if two tables ever share an ID.
                int iButtonID = ((SecondFunctionButtonInfo)((Button)sender).Tag).ID;

                //VSA2017 SPAN
                if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons[1].ID)
                {
                    // Flips whether the VSA2017 span follows the center frequency. Only the panel
                    // is redrawn, and no command is sent, so the new mode takes effect on the next
                    // parameter update.
                    curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = !curTSADongle.VSA2017Para.SetSpanWithCenterFrequency;
                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons[2].ID)
                {
                    // The full-span preset turns automatic RBW and VBW back on. It makes the start
                    // frequency, not the center, the value that the other frequencies are derived
                    // from.
                    curTSADongle.VSA2017Para.CenterFrequencyIsKey = false;

                    curTSADongle.VSA2017Para.AutoRBWOfPLL = true;

                    curTSADongle.VSA2017Para.AutoVBW = true;

                    // Span is measured from the new start up to the model maximum. Example: a
                    // minimum of 10 and a maximum of 100 give a span of 90, ending exactly at
                    // FrequencyMaxValue.
                    curTSADongle.VSA2017Para.StartFrequency = DongleParameter.VSA2017.FullSpanFrequencyMinValue;

                    curTSADongle.VSA2017Para.SpanFrequency = DongleParameter.VSA2017.FrequencyMaxValue - curTSADongle.VSA2017Para.StartFrequency;
                    // Cleared so that the span just computed is kept as a start-based span rather
                    // than being re-centred.
                    curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = false;

                    // Derives the remaining frequency parameters from the start frequency just
                    // written. It runs before Set_Amplitude so the amplitude is applied to the
                    // final frequency plan.
                    DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref curTSADongle, DongleParameter.VSA2017.UpdatedFrequencyType.StartFreq);

                    // The amplitude is set to 0 as part of the full-span preset, after the
                    // frequency parameters are settled.
                    DongleParameter.VSA2017.Set_Amplitude(ref curTSADongle, 0);

                    bIsSecondFunctionDrawArea = true;
                    bIsStillCommand = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SpanSecondFunctionButtons[3].ID)
                {
                }

                //TSA2012 AMPLITUDE
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AmplitudeSecondFunctionButtons[4].ID)
                {
                    // The external attenuator flag is toggled for any product. The amplitude table
                    // is rebuilt and a command is sent only when the dongle is a TSA2012.
                    curTSADongle.TSA2012Para.ExternalAttenuator = !curTSADongle.TSA2012Para.ExternalAttenuator;

                    if(SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                    {
                        // The amplitude choices depend on the attenuator flag and the frequency
                        // band, so the array is rebuilt after the toggle.
                        DongleParameter.TSA2012.AmplitudeArray = DongleParameter.TSA2012.Make_Amplitude_Array(curTSADongle, DongleParameter.TSA2012.FrequencyBand);

                        // Runs after the array is rebuilt, so the stored amplitude index is
                        // brought into the range of the new table.
                        DongleParameter.TSA2012.Adjust_Amplitude_Index(ref curTSADongle);

                        bIsSecondFunctionDrawArea = true;
                        bIsStillCommand = true;
                    }
                }

                //TSA2012 SWEEP TIME
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012SweepTimeSecondFunctionButtons[1].ID)
                {
                    UInt64 StartFreq;
                    UInt64 CenterFreq;
                    UInt64 Step;
                    UInt32 Points;
                    UInt64 Span;
                    UInt64 CenterFreqWithResolution;

                    // Marks that the number of points is changing. Other code reads this flag to
                    // handle arrays sized by the old point count.
                    bPointsChanged = true;

                    // Fast scan is toggled for every product, but the frequency plan below is
                    // recomputed only for a TSA2012.
                    bFastScan = !bFastScan;

                    if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                    {
                        // The stored start frequency is multiplied by ten here, and divided by ten
                        // again when written back, so Calculate_Frequency works at ten times the
                        // stored resolution.
                        StartFreq = System.Convert.ToUInt64(curTSADongle.TSA2012Para.StartFrequency) * 10;
                        CenterFreq = 0;
                        Step = System.Convert.ToUInt64(curTSADongle.TSA2012Para.Step);
                        Points = curTSADongle.TSA2012Para.Points;
                        // The current span and center are taken from the old step and point count
                        // before the point count changes. Example: a step of 1000 and 101 points
                        // give a span of 100000, so the center is start + 50000.
                        Span = Step * (Points - 1);
                        CenterFreqWithResolution = StartFreq + Span / 2;
                        // The new point count for the toggled scan mode replaces the old one only
                        // after the center has been captured. This keeps the sweep centred on the
                        // same frequency.
                        Points = DongleParameter.TSA2012.Return_Points(bFastScan);
                        // Recomputes start, step and the related values through ref parameters
                        // from the preserved center, span and new point count, within the current
                        // TSA2012 frequency band.
                        DongleParameter.TSA2012.Calculate_Frequency(ref StartFreq, ref CenterFreq, ref CenterFreqWithResolution, ref Span, ref Step, ref Points, DongleParameter.TSA2012.FrequencyBand);
                        // Written back divided by ten, so any remainder below the stored
                        // resolution is truncated.
                        curTSADongle.TSA2012Para.StartFrequency = System.Convert.ToUInt32(StartFreq / 10);
                        curTSADongle.TSA2012Para.Step = System.Convert.ToUInt32(Step);
                        curTSADongle.TSA2012Para.Points = Points;
                    }
                   
                    bIsSecondFunctionDrawArea = true;
                    bIsStillCommand = true;
                }

                //REFERENCE LINE
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons[0].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons[1].ID)
                {
                    // Button 0 toggles the reference line. Button 1 only cycles its source series.
                    // Both end by redrawing the panel.
                    if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons[0].ID)
                    {
                        SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.Enable = !SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.Enable;

                        // The transparent series carries the reference line, so its active state
                        // and flag follow the enable switch. The input branch below relies on this
                        // series' Active state.
                        Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent, SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.Enable);

                        bIsMarksDrawArea = true;
                    }
                    else
                    {
                        // Steps the source series index by 1 within 0 to
                        // SeriesNameWhereReferenceLineComeFrom.Length - 1. Index 0 is copied from
                        // raw data, 1 from average data and 2 from max data by the branch below.
                        SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.SourceSeriesIndex
                            = Common.Function.Variable_Increament_with_Loop(SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.SourceSeriesIndex,
                                0, SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.SeriesNameWhereReferenceLineComeFrom.Length - 1, 1);
                    }

                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons[2].ID)
                {
                    // The point count for the current dongle limits how many samples are copied
                    // into the reference line.
                    var points = DongleParameter.TSA.Return_Point_Amount(curTSADongle);

                    if(tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent).Active) //確認有Reference Line顯示，才可按Input
                    {
                        // Any source index other than 0, 1 or 2 copies nothing. The existing
                        // DataArray is then re-added to the series unchanged.
                        if(SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.SourceSeriesIndex == 0)
                        {
                            SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.Update_ReferenceLine_DataArray(ref SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine, dblRawData, points);
                        }
                        else if(SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.SourceSeriesIndex == 1)
                        {
                            SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.Update_ReferenceLine_DataArray(ref SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine, dblAverageData, points);
                        }
                        else if(SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.SourceSeriesIndex == 2)
                        {
                            SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.Update_ReferenceLine_DataArray(ref SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine, dblMaxData, points);
                        }

                        // The whole reference line array is pushed into the transparent series.
                        // System.Reflection.Missing.Value leaves the optional argument of AddArray
                        // unset.
                        tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent)
                            .AddArray(SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.DataArray.Length, SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine.DataArray, System.Reflection.Missing.Value);
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ReferenceLineSecondFunctionButtons[3].ID)
                {
                    // The dialog suggests a random .txt name inside the reference line folder,
                    // under the current dongle's subdirectory.
                    System.Windows.Forms.SaveFileDialog sfdExportReferenceLine =
                            SystemFolder.FoldersOperation.SaveFileDialog_Initialize(
                                Common.Function.Random_File_Name() + ".txt", 
                                SystemFolder.FoldersOperation.ReferenceLineFolderPath + SystemFolder.FoldersOperation.Get_SubDirectory_Path(string.Empty, curTSADongle),
                                "Text File|*.txt");

                    // Nothing is written and no message is shown if the user cancels the dialog.
                    if(sfdExportReferenceLine.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.Save_ReferenceLine_To_File(sfdExportReferenceLine.FileName, SpectrumAnalyzer.ReferenceLine.ReferenceLineFunction.ReferenceLine);

                        Display_Message(Constant.MessageText[(int)Constant.MessageIndex.FileExportMessageIndex]);
                    }
                }

                //MARKER
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[1].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[7].ID)
                {
                    // Button 1 toggles only the currently selected marker. Button 7 turns every
                    // marker off. Both redraw the chart and the panel.
                    if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[1].ID)
                    {
                        SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable = !SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].Enable;
                    }
                    else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[7].ID)
                    {
                        // Iterates from the array's lower bound up to its length, which visits
                        // every marker of a zero-based array.
                        for(int i = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer.GetLowerBound(0); i < SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer.GetLength(0); i++)
                        {
                            SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[i].Enable = false;
                        }
                    }
                    
                    bIsMarksDrawArea = true;
                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[3].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[4].ID)
                {
                    // Moving the marker is ignored when the selected marker is not visible, so
                    // hidden markers keep their position.
                    if(Is_Marks_Visible(CurrentMarksIndex) == true)
                    {
                        // Stays 0 for a product that is neither TSA2012 nor VSA2017, and is then
                        // used as the bound below.
                        int iDataArrayMaxLength = 0;

                        if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                        {
                            // Math.Max keeps the length at least 1. When DataArrayMaxLength is 0,
                            // the marker range below becomes 0 to 0.
                            iDataArrayMaxLength = Math.Max(DataArrayMaxLength, 1);
                        }
                        else if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                        {
                            iDataArrayMaxLength = DongleParameter.VSA2017.Get_Points(curTSADongle);
                        }
                        if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[3].ID)
                        {
                            // Button 3 moves the marker one point down and button 4 one point up,
                            // within 0 to length - 1. The without_Loop variant is used here rather
                            // than the with_Loop one used for cycling options.
                            SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = Common.Function.Variable_Increament_without_Loop(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex,
                                0, iDataArrayMaxLength - 1, -1);
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[4].ID)
                        {
                            SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = Common.Function.Variable_Increament_without_Loop(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex, 
                                0, iDataArrayMaxLength - 1, 1);
                        }
                        
                        bIsMarksDrawArea = true;
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[5].ID)
                {
                    // Opens a sub-panel instead of changing a setting. All buttons and input
                    // controls are hidden before the new set is shown.
                    Set_All_SecondFunctionButtons_Invisible();
                    Set_Input_Controls_Invisible();

                    // The panel's Tag holds the description of the menu to show.
                    // Update_Second_Function_Panel reads it here and again at the end of any later
                    // click that redraws the panel.
                    pnlSecondFunctionButtons.Tag = CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[5].Description;
                    lblCornerUnit.Text = CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[5].Description;

                    Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));

                    // The scroll button's enable state is recomputed for the new button set. The
                    // scroll index is reset so the sub-panel starts at its first button.
                    Set_ScrollButton_EnableStatus(btnSecondFunction, ref btnVerticalScroll);

                    VerticalScrollButtonIndex = 0;
                    Relocate_SecondFunction_Button(VerticalScrollButtonIndex);
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[6].ID)
                {
                    if(SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                    {
                        UInt64 StartFreq;
                        UInt64 CenterFreq;
                        UInt64 Step;
                        UInt32 Points;
                        UInt64 Span;
                        UInt64 CenterFreqWithResolution;

                        // The same ten-times scaling as in the sweep-time branch applies to the
                        // start frequency passed to Calculate_Frequency.
                        StartFreq = System.Convert.ToUInt64(curTSADongle.TSA2012Para.StartFrequency) * 10;
                        CenterFreq = 0;
                        Step = System.Convert.ToUInt64(curTSADongle.TSA2012Para.Step);
                        Points = curTSADongle.TSA2012Para.Points;
                        // Span is passed as the largest UInt64 value rather than derived from step
                        // and points. The new center is the frequency under the selected marker,
                        // taken from FrequencyArray at the marker's ValueIndex.
                        Span = UInt64.MaxValue;
                        CenterFreqWithResolution = FrequencyArray[SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex];

                        DongleParameter.TSA2012.Calculate_Frequency(ref StartFreq, ref CenterFreq, ref CenterFreqWithResolution, ref Span, ref Step, ref Points, DongleParameter.TSA2012.FrequencyBand);

                        // The recomputed start, step and points replace the TSA2012 sweep,
                        // centring it on the marker frequency.
                        curTSADongle.TSA2012Para.StartFrequency = System.Convert.ToUInt32(StartFreq / 10);
                        curTSADongle.TSA2012Para.Step = System.Convert.ToUInt32(Step);
                        curTSADongle.TSA2012Para.Points = Points;
                    }
                    else if(SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        // FrequencyArray holds values at a finer resolution than the VSA2017
                        // center frequency. Dividing by FrequencyResolutionRatio converts the
                        // marker frequency to the parameter's unit.
                        curTSADongle.VSA2017Para.CenterFrequency = FrequencyArray[SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex] / DongleParameter.VSA2017.FrequencyResolutionRatio;

                        // The span is set to follow the center, and the other frequencies are
                        // derived from CenterFreq, so the marker frequency becomes the middle of
                        // the sweep.
                        curTSADongle.VSA2017Para.SetSpanWithCenterFrequency = true;

                        DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref curTSADongle, DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq);
                    }

                    // The command is sent for either product, even though only TSA2012 and VSA2017
                    // had their parameters changed above.
                    bIsStillCommand = true;
                }

                //PEAK
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[1].ID)
                {
                    // Peaks are recalculated for the marker's own series before the index lookup,
                    // so the search uses the current data rather than an earlier trace.
                    Calculate_Peak(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex);

                    // The overload with 0 is used for the plain peak search. The overloads below
                    // take a direction flag and the current marker index, searching onward from
                    // where the marker already is.
                    SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = Get_Peak_Index(
                        SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex, 0);

                    bIsMarksDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[2].ID)
                {
                    //Search Next->向右找是否有loca存在，若無往左找。如果沒找到往最大值
                    Calculate_Peak(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex);

                    // true searches to the right of the current ValueIndex, as the comment above
                    // describes.
                    SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = Get_Peak_Index(
                        SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex, true, 
                        SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex);

                    bIsMarksDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[3].ID)
                {
                    //Search Next->如果左邊沒找到往最大值
                    Calculate_Peak(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex);

                    // false searches to the left of the current ValueIndex.
                    SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = Get_Peak_Index(
                        SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex, false,
                        SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex);

                    bIsMarksDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PeakSecondFunctionButtons[5].ID)
                {
                    // Reuses the action of main function button 9 by raising its Click event,
                    // rather than repeating that logic here.
                    btnFunction[9].PerformClick();
                }

                //DELTA MARKER 1-3
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[0].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[3].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[6].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.DeltaMarkerSecondFunctionButtons[9].ID
                    )
                {
                    // Only the buttons at positions 0, 3, 6 and 9 reach here. Integer division of
                    // the low byte by 3 maps them to delta marker slots. For example, a low byte
                    // of 6 gives 6 / 3 = 2.
                    int iDeltaMarkerIndex = (iButtonID & 0xFF) / 3; //0xFF為把左方兩個byte去除剩最後一byte為數值，以下練習為轉換成點的數值換回array的index

                    SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[iDeltaMarkerIndex].Enable = !SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer[iDeltaMarkerIndex].Enable;

                    bIsSecondFunctionDrawArea = true;
                    bIsMarksDrawArea = true;
                }

                //LIMIT LINE
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[0].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[1].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[3].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[5].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[7].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[8].ID
                    )
                {
                    // Every button in this group only flips a limit line flag. Only the enable
                    // switches also change chart series, and all of them end with a panel redraw.
                    if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[0].ID)
                    {
                        SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable = !SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable;

                        //當Limit Line Enable為false時，upper and lower limit line的enable也需設為false
                        if(!SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable)
                        {
                            // Turning the master switch off also clears both the upper and the
                            // lower switch and deactivates their series. Turning it back on does
                            // not restore them; each must be re-enabled with its own button.
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable = false;

                            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable);

                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable = false;

                            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable);
                        }
                    }
                    else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[1].ID)
                    {
                        SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable = !SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable;

                        Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable);
                    }
                    else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[3].ID)
                    {
                        SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable = !SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable;

                        Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable);
                    }
                    else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[5].ID)
                    {
                        // Steps the detector mode by 1 within the length of LimitLineDetectorMode,
                        // in the same way as the reference line source.
                        SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.DetectorMode 
                            = Common.Function.Variable_Increament_with_Loop(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.DetectorMode, 0, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLineDetectorMode.Length - 1, 1);
                    }
                    else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[7].ID)
                    {
                        SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.AlarmSound = !SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.AlarmSound;
                    }
                    else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[8].ID)
                    {
                        SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.AutoStop = !SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.AutoStop;
                    }

                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[2].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[4].ID
                    )
                {
                    string ResultMessage;

                    if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[2].ID)
                    {
                        // The upper limit arrays are passed by ref so Input_LimitLineArray can
                        // replace them. The series is redrawn from LimitLines afterwards, and the
                        // returned text is shown as the result.
                        ResultMessage = Input_LimitLineArray(ref SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitSourceArray,
                            ref SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitDestinationArray);

                        SpectrumAnalyzer.LimitLine.LimitLineFunction.Redraw_LimitLine(tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent),
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines,
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLineType.UpperLimit);

                        Display_Message(ResultMessage);
                    }
                    else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[4].ID)
                    {
                        // The same input and redraw sequence, applied to the lower limit arrays
                        // and the lower limit series.
                        ResultMessage = Input_LimitLineArray(ref SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitSourceArray,
                            ref SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitDestinationArray);

                        SpectrumAnalyzer.LimitLine.LimitLineFunction.Redraw_LimitLine(tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent),
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines,
                            SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLineType.LowerLimit);

                        Display_Message(ResultMessage);
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.LimitLineSecondFunctionButtons[6].ID)
                {
                    // This reset clears the limit line failure state: the sound call, the alarm
                    // flag and the failure text. The header is then rebuilt so the failure text
                    // disappears from it.
                    Common.Function.Play_Sound_File(null, false, false);

                    bAlarmSoundRunning = false;

                    LimitLineFailInfoString = string.Empty;

                    Update_Header_Text();
                }

                //OCCUPIED BANDWIDTH
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.OccupiedBandwidthSecondFunctionButtons[0].ID)
                {
                    // Occupied bandwidth and channel power are kept mutually exclusive. Toggling
                    // occupied bandwidth always forces channel power off first if it is on.
                    SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable = !SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable;

                    if(SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.Enable)
                    {
                        SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.Enable = false;

                        // Control_ChannelPower returns whether a device command is needed. The
                        // marks area is redrawn only when no command will be sent.
                        bIsStillCommand = Control_ChannelPower(tchSpectralAnalysis, ref curTSADongle);
                        bIsMarksDrawArea = !bIsStillCommand;
                    }
                    
                    if(SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable)
                    {
                        // When occupied bandwidth turns on, it is initialised from the current
                        // dongle. The mark areas are rebuilt as one unlabeled area spanning the
                        // full bottom axis.
                        SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth_Initialize(SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth, curTSADongle);

                        Delete_Marks_Areas(tchSpectralAnalysis);

                        Make_One_Mark_Area(tchSpectralAnalysis, tchSpectralAnalysis.Axis.Bottom.Minimum, tchSpectralAnalysis.Axis.Bottom.Maximum, false,
                            0, 0, tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw).Marks.Font, "");
                    }
                    else
                    {
                        // Turning occupied bandwidth off just removes the mark areas.
                        Delete_Marks_Areas(tchSpectralAnalysis);
                    }

                    bIsSecondFunctionDrawArea = true;
                }

                //CHANNEL POWER
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons[0].ID)
                {
                    // The reverse of the rule above: enabling or disabling channel power always
                    // clears occupied bandwidth. Control_ChannelPower then decides between sending
                    // a command and redrawing the marks.
                    SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.Enable = !SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower.Enable;

                    SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable = false;

                    bIsSecondFunctionDrawArea = true;

                    bIsStillCommand = Control_ChannelPower(tchSpectralAnalysis, ref curTSADongle);
                    bIsMarksDrawArea = !bIsStillCommand;
                }

                //TSA2017 DIGITAL DEMODULATION
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[0].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[1].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[0].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[1].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[2].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[0].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[1].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[2].ID
                    )
                {
                    // All demodulation buttons act only on a VSA2017. On other products the click
                    // changes nothing.
                    if(SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        // Starts at Null and is replaced by the mode of whichever button matched.
                        // Start-based frequency derivation is the default for these modes.
                        byte bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null);
                        DongleParameter.VSA2017.UpdatedFrequencyType enUpdatedFrequencyType = DongleParameter.VSA2017.UpdatedFrequencyType.StartFreq;
                        if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[0].ID)
                        {
                            // The digital and phase buttons (MSK, GMSK, BPSK, QPSK, 8PSK) load the
                            // digital-demodulation defaults for samples per symbol and symbol
                            // rate.
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfDigitalDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfDigitalDemodulation;
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[1].ID)
                        {
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfDigitalDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfDigitalDemodulation;
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[0].ID)
                        {
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfDigitalDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfDigitalDemodulation;
                        }
                        else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[1].ID)
                        {
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfDigitalDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfDigitalDemodulation;
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[2].ID)
                        {
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfDigitalDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfDigitalDemodulation;
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[0].ID)
                        {
                            // The analog buttons load the analog defaults. AM and FM also switch
                            // the frequency derivation to CenterFreq; PM keeps StartFreq.
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfAnalogDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfAnalogDemodulation;

                            enUpdatedFrequencyType = DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq;
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[1].ID)
                        {
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfAnalogDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfAnalogDemodulation;

                            enUpdatedFrequencyType = DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq;
                        }
                        else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[2].ID)
                        {
                            bytDemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM);

                            curTSADongle.VSA2017Para.SamplesDividedBySymbol = DongleParameter.VSA2017.DefaultSamplesDividedBySymbolOfAnalogDemodulation;
                            curTSADongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfAnalogDemodulation;
                        }
                        
                        // Automatic phase shift is turned off whenever any demodulation button is
                        // pressed, including when the mode is being switched off.
                        curTSADongle.VSA2017Para.AutoPhaseShift = false;

                        // Pressing the button of the mode already active switches demodulation off
                        // by setting the mode to Null. Pressing a different mode selects it. The
                        // sample defaults written above stay in place either way.
                        if(bytDemodulationMode != curTSADongle.VSA2017Para.DemodulationMode)
                        {
                            curTSADongle.VSA2017Para.DemodulationMode = bytDemodulationMode;

                            if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[0].ID)
                            {
                                // For the modes derived from StartFreq, the start frequency is set
                                // to the current center, so deriving from the start keeps the same
                                // tuning point. AM and FM skip this because they derive from the
                                // center.
                                curTSADongle.VSA2017Para.StartFrequency = curTSADongle.VSA2017Para.CenterFrequency;
                            }
                            else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSecondFunctionButtons[1].ID)
                            {
                                curTSADongle.VSA2017Para.StartFrequency = curTSADongle.VSA2017Para.CenterFrequency;
                            }
                            else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[0].ID)
                            {
                                curTSADongle.VSA2017Para.StartFrequency = curTSADongle.VSA2017Para.CenterFrequency;
                            }
                            else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[1].ID)
                            {
                                curTSADongle.VSA2017Para.StartFrequency = curTSADongle.VSA2017Para.CenterFrequency;
                            }
                            else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PhaseDemodulationSecondFunctionButtons[2].ID)
                            {
                                curTSADongle.VSA2017Para.StartFrequency = curTSADongle.VSA2017Para.CenterFrequency;
                            }
                            else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSecondFunctionButtons[2].ID)
                            {
                                curTSADongle.VSA2017Para.StartFrequency = curTSADongle.VSA2017Para.CenterFrequency;
                            }
                        }
                        else
                        {
                            curTSADongle.VSA2017Para.DemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null);
                        }

                        // Recomputes the frequency parameters from the start or center, whichever
                        // was chosen above. This happens after the mode is decided so the
                        // derivation matches the new mode.
                        DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref curTSADongle, enUpdatedFrequencyType);

                        // Resets to the first demodulation chart, so the axis buttons later act on
                        // chart index 0.
                        curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation = 0;

                        Set_Demodulation_Series_Active_Flag(1); //0:Spectrum 1:IQ Diagram 2:Analog/Digital Demodulation
                        Set_Demodulation_Series_Active(); //0:Spectrum 1:IQ Diagram 2:Analog/Digital Demodulation

                        // The IQ chart is raised over the other charts, matching the flag value 1
                        // set just above.
                        tchIQRawData.BringToFront();

                        bIsSecondFunctionDrawArea = true;
                        bIsStillCommand = true;
                    }
                }

                //TSA2017 TRIGGER
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017TriggerSecondFunctionButtons[0].ID)
                {
                    if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        // Toggles the trigger on a VSA2017. Set_RBW is then recalculated, since it
                        // is rerun on every trigger change, and the parameters are sent.
                        curTSADongle.VSA2017Para.TriggerIsOn = !curTSADongle.VSA2017Para.TriggerIsOn;
                        
                        DongleParameter.VSA2017.Set_RBW(ref curTSADongle);

                        bIsSecondFunctionDrawArea = true;
                        bIsStillCommand = true;
                    }
                }
                
                //DIGITAL DEMODULATION SETUP
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[3].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[3].ID)
                {
                    // The digital and analog setup menus share one phase-shift switch, so either
                    // button flips the same AutoPhaseShift flag.
                    curTSADongle.VSA2017Para.AutoPhaseShift = !curTSADongle.VSA2017Para.AutoPhaseShift;

                    bIsSecondFunctionDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[9].ID)
                {
                    // Opens the digital setup sub-panel in the same way as the marker sub-panel:
                    // hide all controls, store the menu description in the Tag, rebuild, and reset
                    // scrolling.
                    Set_All_SecondFunctionButtons_Invisible();
                    Set_Input_Controls_Invisible();

                    pnlSecondFunctionButtons.Tag = CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[9].Description;
                    lblCornerUnit.Text = CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons[9].Description;

                    Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));

                    Set_ScrollButton_EnableStatus(btnSecondFunction, ref btnVerticalScroll);

                    VerticalScrollButtonIndex = 0;
                    Relocate_SecondFunction_Button(VerticalScrollButtonIndex);
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[8].ID)
                {
                    // The analog setup sub-panel is opened with the same sequence.
                    Set_All_SecondFunctionButtons_Invisible();
                    Set_Input_Controls_Invisible();

                    pnlSecondFunctionButtons.Tag = CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[8].Description;
                    lblCornerUnit.Text = CustomizeButtons.SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[8].Description;

                    Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));

                    Set_ScrollButton_EnableStatus(btnSecondFunction, ref btnVerticalScroll);

                    VerticalScrollButtonIndex = 0;
                    Relocate_SecondFunction_Button(VerticalScrollButtonIndex);
                }

                //PRESET
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[0].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[1].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[2].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[3].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[4].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[5].ID
                    )
                {
                    // Preset buttons 0 to 5 each load from their own subfolder. The low byte of
                    // the button ID indexes PresetSubFolderPath, under the current dongle's preset
                    // subdirectory.
                    string Path = SystemFolder.FoldersOperation.SettingsFolderPath + SystemFolder.FoldersOperation.PresetFolderPath
                                + SystemFolder.FoldersOperation.Get_SubDirectory_Path(string.Empty, curTSADongle) + SystemFolder.FoldersOperation.PresetSubFolderPath[iButtonID & 0xFF];

                    // The option object is filled with the current dongle and the shared marker,
                    // delta marker and limit line objects, then passed by ref to the reader.
                    PresetFiles.PresetFilesOption PresetFilesOption = new PresetFiles.PresetFilesOption();
                    PresetFilesOption.TSADongle = curTSADongle;
                    PresetFilesOption.Marker = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer;
                    PresetFilesOption.DeltaMarker = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer;
                    PresetFilesOption.LimitLine = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines;

                    // Returns how many preset files were read. The count is reported as is, and a
                    // count of 0 still shows the "successfully" message.
                    int iFilesRead = PresetFiles.LoadPresetFiles.General.Read_Preset_File(Path, ref PresetFilesOption);

                    // Applies the loaded settings to the form before the final block sends the
                    // command and refreshes the master switch text.
                    Set_After_Preset();

                    Display_Message("Loaded " + iFilesRead + " file(s) successfully!");
                    
                    bIsAfterPreset = true;
                    bIsStillCommand = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[6].ID)
                {
                    // Lets the user pick any folder to load a preset from. An empty string means
                    // no folder was chosen, and then nothing is loaded or sent.
                    string FolderPath = SystemFolder.FoldersOperation.Get_Selected_Folder(SystemFolder.FoldersOperation.FolderBrowserDialogTitleDescriptionString[(int)SystemFolder.FoldersOperation.FolderBrowserDialogIndex.Load_Preset_Folder], curTSADongle);

                    if(FolderPath != string.Empty)
                    {
                        PresetFiles.PresetFilesOption PresetFilesOption = new PresetFiles.PresetFilesOption();
                        PresetFilesOption.TSADongle = curTSADongle;
                        PresetFilesOption.Marker = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer;
                        PresetFilesOption.DeltaMarker = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer;
                        PresetFilesOption.LimitLine = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines;

                        int iFilesRead = PresetFiles.LoadPresetFiles.General.Read_Preset_File(FolderPath, ref PresetFilesOption);

                        Set_After_Preset();

                        Display_Message("Loaded " + iFilesRead + " file(s) successfully!");

                        bIsAfterPreset = true;
                        bIsStillCommand = true;
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[7].ID)
                {
                    // Returns the form to a freshly initialised dongle state, then writes the
                    // default parameters for the detected product. A product that is neither
                    // VSA2017 nor TSA2012 gets only New_Dongle_Initialize.
                    New_Dongle_Initialize();

                    if(SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        DongleParameter.VSA2017.Set_Default_Value(ref curTSADongle, curTSADongle.USBDongleInfo);
                    }
                    else if(SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                    {
                        DongleParameter.TSA2012.Set_Default_Value(ref curTSADongle, curTSADongle.USBDongleInfo);
                    }

                    bIsAfterPreset = true;
                    bIsStillCommand = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.PresetSecondFunctionButtons[8].ID)
                {
                    // The last-setting switch is saved straight to the global settings file in
                    // this dongle's preset folder, so it is stored as soon as it is toggled.
                    bLastSetting = !bLastSetting;

                    GlobalSettingsFile.Function.Write_Global_Settings_File(SystemFolder.FoldersOperation.SettingsFolderPath + SystemFolder.FoldersOperation.PresetFolderPath
                                + SystemFolder.FoldersOperation.Get_SubDirectory_Path(string.Empty, curTSADongle), bLastSetting);

                    bIsSecondFunctionDrawArea = true;
                }

                //SAVE
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons[0].ID)
                {
                    // Saves the configuration to a chosen folder. A cancelled dialog returns an
                    // empty string and saves nothing.
                    string FolderPath = SystemFolder.FoldersOperation.Get_Selected_Folder(SystemFolder.FoldersOperation.FolderBrowserDialogTitleDescriptionString[(int)SystemFolder.FoldersOperation.FolderBrowserDialogIndex.Save_Config_Folder], curTSADongle);

                    if (FolderPath != string.Empty)
                    {
                        PresetFiles.PresetFilesOption PresetFilesOption = new PresetFiles.PresetFilesOption();

                        // Each part is added only when its SaveOption flag is on. Parts left unset
                        // on the new option object keep their default values when saved.
                        if (SaveOption.ParameterOption)
                        {
                            PresetFilesOption.TSADongle = curTSADongle;
                        }

                        if (SaveOption.MarksOption)
                        {
                            PresetFilesOption.Marker = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer;
                        }

                        if (SaveOption.DeltaMarksOption)
                        {
                            PresetFilesOption.DeltaMarker = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer;
                        }

                        if (SaveOption.LimitLineOption)
                        {
                            PresetFilesOption.LimitLine = SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines;
                        }

                        PresetFiles.SavePresetFiles.General.Save_Preset_Files(PresetFilesOption, FolderPath);

                        Display_Message(Constant.MessageText[(int)Constant.MessageIndex.FileExportMessageIndex]);
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons[1].ID)
                {
                    // The "all" switch flips bAllOption, and Set_SaveOption applies it to the
                    // individual save flags. The four buttons below still toggle each flag on its
                    // own afterwards.
                    bAllOption = !bAllOption;

                    Set_SaveOption(bAllOption);

                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons[2].ID)
                {
                    SaveOption.ParameterOption = !SaveOption.ParameterOption;

                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons[3].ID)
                {
                    SaveOption.MarksOption = !SaveOption.MarksOption;

                    bIsSecondFunctionDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons[4].ID)
                {
                    SaveOption.DeltaMarksOption = !SaveOption.DeltaMarksOption;

                    bIsSecondFunctionDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.SaveConfigSecondFunctionButtons[5].ID)
                {
                    SaveOption.LimitLineOption = !SaveOption.LimitLineOption;

                    bIsSecondFunctionDrawArea = true;
                }

                //RECORD
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[0].ID)
                {
                    // When the dongle info equals an empty USBDongleInfo, no device is present.
                    // Recording can then only be switched off, never on.
                    if(DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo() ))
                    {
                        if(bRecordSwitch == true)
                        {
                            bRecordSwitch = !bRecordSwitch;
                        }
                    }
                    else
                    {
                        bRecordSwitch = !bRecordSwitch;
                    }

                    if(bRecordSwitch == true)
                    {
                        // The record directory is created before the recording thread starts.
                        Create_Record_Directory();

                        Start_Record_Thread();

                    }
                    else
                    {
                        // Reached both when recording is switched off and when a press with no
                        // device leaves it off. Close_Record_Thread may therefore run when no
                        // thread was started.
                        Close_Record_Thread();
                    }

                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[1].ID)
                {
                    string FolderPath = SystemFolder.FoldersOperation.Get_Selected_Folder(SystemFolder.FoldersOperation.FolderBrowserDialogTitleDescriptionString[(int)SystemFolder.FoldersOperation.FolderBrowserDialogIndex.Play_Record_Folder], curTSADongle);

                    if (FolderPath != string.Empty)
                    {
                        // Fills PlayFileList with the .tee files of the chosen folder, and
                        // playback restarts from the first file. The count shown is the list's
                        // size after this call.
                        Get_File_with_Same_Extension(FolderPath, ".tee", PlayFileList);

                        PlayFileIndex = 0;
                        Display_Message("this folder has " + PlayFileList.Count + " record(s)!");
                    }
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[2].ID)
                {
                    // Play needs at least one loaded record. Live handling is stopped first, then
                    // the chart timer is started to step through the files.
                    if (PlayFileList.Count != 0)
                    {
                        Stop_for_Replay();
                        tchSpectralAnalysis.TimerEnabled = true;
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[3].ID)
                {
                    // Pausing just stops the chart timer. The current file index is kept, so
                    // playback resumes where it stopped.
                    tchSpectralAnalysis.TimerEnabled = false;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[4].ID ||
                        iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[5].ID
                    )
                {
                    // Button 4 steps forward and button 5 backward. bBackward is set even when the
                    // step itself is skipped because playback is running.
                    int iDirection = 1;

                    if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[4].ID)
                    {
                        bBackward = false;
                    }
                    else
                    {
                        bBackward = true;
                        iDirection = -1;
                    }
                    
                    // Manual stepping works only while the timer is stopped and records are
                    // loaded. During timed playback the direction flag is set but the index is
                    // left alone.
                    if(tchSpectralAnalysis.TimerEnabled == false)
                    {
                        if(PlayFileList.Count != 0)
                        {
                            Stop_for_Replay();
                            // The step size is the current playback speed value times the
                            // direction, kept within 0 to Count - 1. Example: index 3, speed value
                            // 2 and a backward step give index 1, and a larger step stops at 0.
                            PlayFileIndex = Common.Function.Variable_Increament_without_Loop(PlayFileIndex, 0, PlayFileList.Count - 1, iDirection * Get_Speed_Value(Constant.RecordSpeedDescriptionText[PlaySpeedIndex]));
                            Load_TeeFile_to_Chart(PlayFileIndex);
                        }
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.RecordSecondFunctionButtons[6].ID)
                {
                    // Steps to the next speed in RecordSpeedDescriptionText. The timer interval
                    // shrinks as the speed value grows: a value of 4 gives 1200 / 4 = 300, using
                    // integer division.
                    PlaySpeedIndex = Common.Function.Variable_Increament_with_Loop(PlaySpeedIndex, 0, Constant.RecordSpeedDescriptionText.Length - 1, 1);

                    tchSpectralAnalysis.TimerInterval = 1200 / Get_Speed_Value(Constant.RecordSpeedDescriptionText[PlaySpeedIndex]);
                    
                    bIsSecondFunctionDrawArea = true;
                }

                //SETTINGS
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.GeneralSettingsOfVSA2017SecondFunctionButtons[0].ID)
                {
                    // Only the first ten characters of the serial number are used, so the serial
                    // must be at least ten characters long or Substring throws. The calibration
                    // path is the calibration folder, then that serial, then a file name built
                    // from the three name parts around it.
                    string SerialNumber = curTSADongle.USBDongleInfo.SerialNumber.Substring(0, 10);

                    string FileName = Constant.TSA2015_CalibrationFileName[0] + SerialNumber + Constant.TSA2015_CalibrationFileName[1] + Constant.TSA2015_CalibrationFileName[2];

                    string Path = SystemFolder.FoldersOperation.CalibrationFolderPath + @"\" + SerialNumber + @"\" + FileName;

                    Send_TSA2015_Calibration_File_Process(curTSADongle, Path);
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[0].ID)
                {
                    // Switching between remote (serial adapter) and local operation resets the
                    // dongle. The USB capture thread is restarted only when returning to local
                    // mode, and the serial port is reconfigured for the new mode.
                    bRemote = !bRemote;

                    Reset_TSADongle();

                    if(bRemote == false)
                    {
                        Start_Dongle_Capture_Thread();
                    }

                    Change_SerialPort(serialPort.PortName, bRemote);

                    bIsSecondFunctionDrawArea = true;
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[2].ID)
                {
                    // Adapter commands need remote mode and an open serial port. The condition
                    // below allows the request when no dongle is present or when the present
                    // dongle is not running.
                    if(bRemote == true)
                    {
                        if(Is_SerialPort_Open(serialPort) == true)
                        {
                            if(DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo())
                                || (DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo()) == false && curTSADongle.TSA2012Para.Run == false) )
                            {
                                // CommandString is set before sending, so the matching text for
                                // this command is available once it has been issued.
                                CommandString = Protocol.TSA2012Adapter.CommandString[2];

                                Send_Uart_Packet_Command(UartTxBuffer, Protocol.TSA2012Adapter.CommandID.ReceiveCalibrationData, null);
                            }
                            else
                            {
                                Display_Message("Please stop device!");
                            }
                        }
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[3].ID)
                {
                    if(bRemote == true)
                    {
                        if(Is_SerialPort_Open(serialPort) == true)
                        {
                            if (DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo())
                                || (DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo()) == false && curTSADongle.TSA2012Para.Run == false) )
                            {
                                // Sending calibration data first loads the calibration file into
                                // CalibrationData. If the file cannot be read, an error is shown
                                // and nothing is sent.
                                if (CalibrationFile.TSA2012.Read_Calibration_File(ref CalibrationFile.TSA2012.CalibrationData) == true)
                                {
                                    CommandString = Protocol.TSA2012Adapter.CommandString[3];

                                    // The send command takes its sub-command ID and the
                                    // calibration table together in one object array. The
                                    // sub-command comes first, then the data.
                                    object[] objCommand = new object[2];
                                    objCommand[0] = Protocol.TSA2012Adapter.SendCalibrationDataCommandSubID.AmplitudeCalibrationTable00;
                                    objCommand[1] = CalibrationFile.TSA2012.CalibrationData;

                                    Send_Uart_Packet_Command(UartTxBuffer, Protocol.TSA2012Adapter.CommandID.SendCalibrationData, objCommand);
                                }
                                else
                                {
                                    Display_Message(Return_TSA2012_Error_Text(Protocol.TSA2012.ErrorType.CalibrationFile_Inexistence));
                                }
                            }
                            else
                            {
                                Display_Message("Please stop device!");
                            }
                        }
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons[4].ID)
                {
                    if(bRemote == true)
                    {
                        if(Is_SerialPort_Open(serialPort) == true)
                        {
                            // The stop command is sent only when no dongle is present. If a dongle
                            // is attached, the user is told it already exists.
                            if(DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo()))
                            {
                                CommandString = Protocol.TSA2012Adapter.CommandString[1];

                                Send_Uart_Packet_Command(UartTxBuffer, Protocol.TSA2012Adapter.CommandID.Stop, null);
                            }
                            else
                            {
                                Display_Message("Device has existed!");
                            }
                        }
                    }
                }


                //PLL RESOLUTIONBANDWIDTH
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017PLLResolutionBandWidthSecondFunctionButtons[0].ID)
                {
                    // Turning automatic PLL RBW on recomputes RBW and then VBW, in that order, and
                    // sends them. Turning it off only redraws the panel and keeps the current
                    // values.
                    curTSADongle.VSA2017Para.AutoRBWOfPLL = !curTSADongle.VSA2017Para.AutoRBWOfPLL;

                    if(curTSADongle.VSA2017Para.AutoRBWOfPLL)
                    {
                        DongleParameter.VSA2017.Set_PLL_RBW(ref curTSADongle);

                        DongleParameter.VSA2017.Set_VBW(ref curTSADongle);

                        bIsStillCommand = true;
                    }

                    bIsSecondFunctionDrawArea = true;
                }
                
                //FFT RESOLUTIONBANDWIDTH
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017FFTResolutionBandWidthSecondFunctionButtons[0].ID)
                {
                    curTSADongle.VSA2017Para.AutoRBWOfFFT = !curTSADongle.VSA2017Para.AutoRBWOfFFT;

                    if (curTSADongle.VSA2017Para.AutoRBWOfFFT)
                    {
                        // Turning automatic FFT RBW on restores the default window parameter and
                        // rebuilds the FIR coefficients in dblRBW from it before Set_RBW runs.
                        // Turning it off keeps the existing coefficients.
                        curTSADongle.VSA2017Para.RBWWindowParameterOfFFT = DongleParameter.VSA2017.DefaultRBWWindowParameterOfFFT;

                        dblRBW = DSP.VSA2017.Make_FFT_FIR(curTSADongle.VSA2017Para.RBWWindowParameterOfFFT);

                        DongleParameter.VSA2017.Set_RBW(ref curTSADongle);

                        bIsStillCommand = true;
                    }

                    bIsSecondFunctionDrawArea = true;
                }

                //VBW
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017VideoBandWidthSecondFunctionButtons[0].ID)
                {
                    // Turning automatic VBW on recomputes VBW and sends it. Turning it off only
                    // updates the panel.
                    curTSADongle.VSA2017Para.AutoVBW = !curTSADongle.VSA2017Para.AutoVBW;

                    if (curTSADongle.VSA2017Para.AutoVBW)
                    {
                        DongleParameter.VSA2017.Set_VBW(ref curTSADongle);

                        bIsStillCommand = true;
                    }

                    bIsSecondFunctionDrawArea = true;
                }
                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[0].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[1].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[2].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[3].ID ||
                    iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[4].ID)
                {
                    if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        // Masking with 0x8FFF clears bits 12 to 14, the three-bit field the
                        // buttons write, and keeps all other bits. One of 0x1000 to 0x5000 is then
                        // ORed into that field.
                        curTSADongle.VSA2017Para.DetectorType = Convert.ToUInt16(curTSADongle.VSA2017Para.DetectorType & 0x8FFF);

                        if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[0].ID) //0 Average
                        {
                            curTSADongle.VSA2017Para.DetectorType = Convert.ToUInt16(curTSADongle.VSA2017Para.DetectorType | 0x1000);
                        }
                        else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[1].ID) //1 Min
                        {
                            curTSADongle.VSA2017Para.DetectorType = Convert.ToUInt16(curTSADongle.VSA2017Para.DetectorType | 0x2000);
                        }
                        if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[2].ID) //2 Max
                        {
                            curTSADongle.VSA2017Para.DetectorType = Convert.ToUInt16(curTSADongle.VSA2017Para.DetectorType | 0x3000);
                        }
                        if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[3].ID) //3 Normal
                        {
                            curTSADongle.VSA2017Para.DetectorType = Convert.ToUInt16(curTSADongle.VSA2017Para.DetectorType | 0x4000);
                        }
                        if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017DetectorTypeSecondFunctionButtons[4].ID) //()：using Externel IQ
                        {
                            curTSADongle.VSA2017Para.DetectorType = Convert.ToUInt16(curTSADongle.VSA2017Para.DetectorType | 0x5000);
                        }

                        // Bits 9 and 10 of the current ptlMode are passed to Return_Final_Mode
                        // separately from the full mode, the detector type and the external IQ
                        // flag.
                        ushort old_ptlmode = Convert.ToUInt16(curTSADongle.VSA2017Para.ptlMode & 0x600);

                        //new Mode function
                        ushort NewMode = DongleParameter.VSA2017.Return_Final_Mode(curTSADongle.VSA2017Para.ptlMode, curTSADongle.VSA2017Para.DetectorType, old_ptlmode, curTSADongle.VSA2017Para.ExternalIQ);

                        bIsSecondFunctionDrawArea = true;

                        // A command is sent only when the combined mode actually changes.
                        // Re-selecting the same detector only redraws the panel.
                        if (NewMode != curTSADongle.VSA2017Para.ptlMode)
                        {
                            curTSADongle.VSA2017Para.ptlMode = NewMode;

                            bIsStillCommand = true;
                        }
                    }
                }

                else if (iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[7].ID)
                {
                    // The axis dialog is chosen by the active demodulation mode: AM, PM and FM use
                    // the analog chart, and the five digital and phase modes use the digital
                    // chart. When demodulation is Null, the button does nothing.
                    if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM) ||
                        curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM) ||
                        curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
                    {
                        Set_Analog_Demodulation_Diagram_Axis(Get_Analog_Demodulation_Chart(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation), curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);
                    }
                    else if (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK) ||
                        curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK) ||
                        curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK) ||
                        curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK) ||
                        curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK) )
                    {
                        Set_Digital_Demodulation_Diagram_Axis(Get_Digital_Demodulation_Chart(curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation), curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation);
                    }
                }
                else if(iButtonID == CustomizeButtons.SecondFunctionButtonsDefine.VSA2017SetAxisSecondFunctionButtons[8].ID)
                {
                    // Forwards to main function button 19 through its Click event.
                    btnFunction[19].PerformClick();
                }
            }
            
            // The final steps run in a fixed order for every button, including the input-control
            // ones. Captions and panels are refreshed before the dongle command is sent last with
            // all parameter changes applied.
            if (bIsAfterPreset)
            {
                // After a preset the last system button's caption is recomputed from the loaded
                // dongle state, since presets can change the state that the master switch text
                // reflects.
                btnSystem[btnSystem.Length - 1].Text = CustomizeButtons.AllButtons.Return_Master_Switch_Button_Text(curTSADongle);
            }
            
            if (bIsSecondFunctionDrawArea)
            {
                // The panel is rebuilt from the menu description in its Tag. After a sub-panel
                // branch, that Tag is the new menu.
                Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));
            }

            if (bIsMarksDrawArea)
            {
                Update_Spectral_Analysis_TeeChart_Display_Area();
            }

            if(bIsStillCommand)
            {
                // Sends the full current curTSADongle parameter set once, however many values the
                // branch changed.
                Send_Command_Process(curTSADongle);
            }
        }

    }
}
