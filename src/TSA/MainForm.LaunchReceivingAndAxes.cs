/*
 * Sets up a spectrum-analyzer dongle session on the form and handles the data it sends back.
 * Dongle_Launch_Initialize rebuilds the arrays, charts, markers, limit lines, density,
 * occupied-bandwidth and waterfall state after a dongle is switched on. Send_Command_Process picks
 * a path by product name. For the first product it either talks to a local USB dongle or sends
 * UART commands when bRemote is set; for the second product it hands off to another method. A
 * background thread pulls data chunks from the USB dongle while bTSA2012ReceivingData stays true.
 * It passes each chunk to TSA_Processing, which writes dblRawData, and then posts a chart refresh
 * to the UI thread. The rest of the file holds the axis range tables, error texts and frequency
 * array and label builders.
 */
namespace TSA
{
    using System;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Linq;
    using Common;

    
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// 挶僗僀僢僠傪宍惉偟偨屻偺弶婜壔張棟
        /// </summary>
        private void Dongle_Launch_Initialize(DongleParameter.TSADongleInfo _TSADongle)
        {
            // Zeroes DataArrayMaxLength so that the sweep-complete test in Function_Processing
            // starts again for the new session. This has to happen before the receiving thread
            // delivers any chunk.
            TSA2012_DataArray_Initialize();
            DataArray_Initialize();
            Write_to_Panel(_TSADongle);

            /********************************************************/
            //creat the Spectral Analysis Chart
            Update_Spectral_Analysis_TeeChart_Structure(tchSpectralAnalysis, Constant.SpectralAnalysisMode.Normal, _TSADongle);
            Create_Demodulation_TeeChart_Axis(_TSADongle);
            /********************************************************/
            // Color and rename the Channel Power Band's lines/markers
            // Things have to be called in this order!!!!!!                
            Start_ChannelPower_Function(tchSpectralAnalysis, _TSADongle, SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower);
            /********************************************************/
            ulong[] FrequencyList = new ulong[FrequencyArray.Count];
            // The markers receive real frequencies: the second product's are divided back by
            // FrequencyResolutionRatio, undoing the scaling applied in Create_Frequency_Array.
            for (int k = FrequencyList.GetLowerBound(0);
                k < FrequencyList.GetLength(0);
                k++)
            {
                // The product name is looked up again for each point. For the first product the
                // divisor is 1, so values pass through unchanged. FrequencyList always has the
                // same length as FrequencyArray and starts at index 0.
                FrequencyList[k] = FrequencyArray[k] / (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1] ? DongleParameter.VSA2017.FrequencyResolutionRatio : 1);
            }
            // Markers are reset against the frequency list that was just rebuilt, so marker
            // positions line up with the current sweep's points and not the previous
            // configuration.
            SpectrumAnalyzer.Marker.MarkFunction.Reset_Markers(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer, FrequencyList);

            //mark initialize
            if (SpectrumAnalyzer.Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
            {
                // When bit 0x8000 of ptlMode is set, the density and waterfall series are emptied
                // so no data from an earlier run is still shown.
                if ((curTSADongle.VSA2017Para.ptlMode & 0x8000) != 0)
                {
                    tchSpectralAnalysis.Series((int)(SpectralAnalysisNormalSeries.Density)).Clear();
                    tchSpectralAnalysis.Series((int)(SpectralAnalysisNormalSeries.Waterfall)).Clear();
                }
            }

            // PointAmount comes from curTSADongle and sets how many points the limit-line series
            // are built over.
            UInt32 PointAmount = DongleParameter.TSA.Return_Point_Amount(curTSADongle);
            /********************************************************/
            //display Limit Line
            SpectrumAnalyzer.LimitLine.LimitLineFunction.Update_LimitLine(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines, PointAmount, tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent), tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent));

            // TSA parameter initial setting
            SpectrumAnalyzer.Density.DensityFunction.Density_Parameter_Initialize(tchSpectralAnalysis.Axis.Bottom.Maximum, tchSpectralAnalysis.Axis.Left.Maximum);

            // This runs only while occupied bandwidth is enabled. Its state is initialized for the
            // current dongle, the old mark areas are deleted, and then one new area is created.
            if (SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable)
            {
                SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth_Initialize(SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth, curTSADongle);
                Delete_Marks_Areas(tchSpectralAnalysis);
                // The new area covers the whole bottom axis, from its minimum to its maximum. It
                // has no text and borrows the marks font of series 1.
                Make_One_Mark_Area(tchSpectralAnalysis, tchSpectralAnalysis.Axis.Bottom.Minimum, tchSpectralAnalysis.Axis.Bottom.Maximum, false, 0.0, 0.0, tchSpectralAnalysis.Series(1).Marks.Font, "");
            }
            /********************************************************/
            //Create the Spectral Analysis Waterfall Chart
            if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Waterfall)])
            {
                // The waterfall parameters are sized from the waterfall chart's bottom-axis
                // maximum, so that axis must already be set up.
                SpectrumAnalyzer.Waterfall.WaterfallFunction.Waterfall_Parameter_Initialize(tchWaterfallSpectralAnalysis.Axis.Bottom.Maximum);
                // The nine entries in TimeArray match the nine left-axis labels placed below, at
                // 0, 10, ... 80 on the 0..80 axis.
                String[] TimeArray = new String[9];
                String TimeSpanString = String.Empty;
                UInt64 SweepTime = 0;
                if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
                {
                    // For any other product SweepTime stays 0, and that 0 is what
                    // Make_Left_Axis_Labels receives.
                    SweepTime = DongleParameter.VSA2017.Get_Sweep_Time(_TSADongle);
                }
                SpectrumAnalyzer.Waterfall.WaterfallFunction.Make_Left_Axis_Labels(SweepTime, ref TimeArray, ref TimeSpanString);

                tchWaterfallSpectralAnalysis.SubHeader.Text.Clear();
                tchWaterfallSpectralAnalysis.SubHeader.Text.Add("Ref: " + TimeSpanString);


                // The fixed range of 0..80 with an increment of 10 gives exactly nine tick
                // positions, one for each TimeArray entry.
                tchWaterfallSpectralAnalysis.Axis.Left.SetMinMax(0.0, 80.0);
                tchWaterfallSpectralAnalysis.Axis.Left.Increment = 10.0;
                tchWaterfallSpectralAnalysis.Axis.Left.Labels.Clear();
                for (int i = 0; i < TimeArray.Length; i++)
                {
                    // Each label's position is i times the spectral chart's left-axis increment,
                    // not the waterfall chart's own increment. With the 10.0 set in
                    // TeeChart_Left_Axis_Initialize, the labels fall at 0..80. A different
                    // spectral increment would move them.
                    tchWaterfallSpectralAnalysis.Axis.Left.Labels.Add(i * tchSpectralAnalysis.Axis.Left.Increment, TimeArray[i]);
                    // Labels.Count() - 1 is the label just added. Its font size is copied from the
                    // spectral chart's left-axis labels so both charts match.
                    tchWaterfallSpectralAnalysis.Axis.Left.Labels[tchWaterfallSpectralAnalysis.Axis.Left.Labels.Count() - 1].Font.Size = tchSpectralAnalysis.Axis.Left.Labels.Font.Size;
                }
                tchWaterfallSpectralAnalysis.Series(0).Active = true;
                tchWaterfallSpectralAnalysis.BringToFront();
            }

            // This delay blocks the calling thread before the point-count check below.
            Common.Function.Delay(1000);

            // bPointsChanged is cleared before the rebuild, so the reference line and limit lines
            // are rebuilt once per change. This second limit-line update uses TSA2012Para.Points
            // rather than PointAmount.
            if (bPointsChanged)
            {
                bPointsChanged = false;

                ReferenceLine_Initialize();

                SpectrumAnalyzer.LimitLine.LimitLineFunction.Update_LimitLine(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines, curTSADongle.TSA2012Para.Points, tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent), tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent));

            }
        }

        /// <summary>
        /// Routes a run or stop request by product. The first product goes either to a local USB
        /// switch or to a UART command when bRemote is set. The second product is handed to
        /// Send_TSA2015_Command_Process with the form's ID and SubID fields.
        /// </summary>
        private void Send_Command_Process(DongleParameter.TSADongleInfo _TSADongle)
        {

            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
            {
                if (!bRemote)
                {
                    // Switch_Dongle runs on every local request. The charts are rebuilt only when
                    // it returns Everything_OK and Run is set.
                    Protocol.TSA2012.ErrorType result = Switch_Dongle(_TSADongle);
                    if (result == Protocol.TSA2012.ErrorType.Everything_OK)
                    {
                        if (_TSADongle.TSA2012Para.Run)
                        {
                            Dongle_Launch_Initialize(_TSADongle);
                        }
                    }
                    if (_TSADongle.TSA2012Para.Run)
                    {
                        // While Run is set, the result text is shown even on failure, so the user
                        // sees why the launch did not happen. A stop request shows no message.
                        Display_Message(Return_TSA2012_Error_Text(result));
                    }
                }
                else
                {
                    if (_TSADongle.TSA2012Para.Run)
                    {
                        // CommandString is set before sending: index 0 goes with Run, which
                        // carries the dongle as its payload, and index 1 goes with Stop, which
                        // sends null.
                        CommandString = Protocol.TSA2012Adapter.CommandString[0];
                        Send_Uart_Packet_Command(UartTxBuffer, Protocol.TSA2012Adapter.CommandID.Run, new object[] { _TSADongle });
                    }
                    else
                    {
                        CommandString = Protocol.TSA2012Adapter.CommandString[1];
                        Send_Uart_Packet_Command(UartTxBuffer, Protocol.TSA2012Adapter.CommandID.Stop, null);
                    }
                }
            }
            else if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
            {
                Send_TSA2015_Command_Process(_TSADongle, ID, SubID);
            }
        }

        /// <summary>
        /// Run is cleared for every product. Only the first product gets a stop action. With a USB
        /// handle, the dongle is stopped directly. Without one, a UART Stop is sent when bRemote is
        /// set. The second product only has its Run flag cleared.
        /// </summary>
        private void Auto_Stop_Dongle(ref DongleParameter.TSADongleInfo _TSADongle)
        {
            _TSADongle.TSA2012Para.Run = false;
            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
            {
                if (_TSADongle.USBDongleInfo.DeviceHandle != IntPtr.Zero)
                {
                    // The flag is cleared before Stop_Dongle so the receiving loop exits after its
                    // current pass instead of asking for more data.
                    bTSA2012ReceivingData = false;
                    Protocol.TSA2012API.Stop_Dongle(_TSADongle);
                }
                else
                {
                    if (bRemote)
                    {
                        CommandString = Protocol.TSA2012Adapter.CommandString[1];
                        Send_Uart_Packet_Command(UartTxBuffer, Protocol.TSA2012Adapter.CommandID.Stop, null);
                    }
                }
            }
        }

        /// <summary>
        /// 僗儗僢僪惗惉張棟
        /// </summary>
        private void Start_TSA2012_Receiving_Data_Thread()
        {
            // The flag is set before the liveness check. If the thread is still alive it is not
            // replaced, and setting the flag keeps its do-while loop running.
            bTSA2012ReceivingData = true;
            if (TSA2012ReceivingDataThread == null || !(TSA2012ReceivingDataThread.IsAlive))
            {
                // A background thread does not keep the process alive once the form closes.
                this.TSA2012ReceivingDataThread = new System.Threading.Thread(new System.Threading.ThreadStart(Run_TSA2012_Receiving_Data_Thread));
                this.TSA2012ReceivingDataThread.IsBackground = true;
                this.TSA2012ReceivingDataThread.Start();
            }
        }

        /// <summary>
        /// 僗儗僢僪張棟
        /// </summary>
        private void Run_TSA2012_Receiving_Data_Thread()
        {
            int DataRecvID = 0;
            int DataRecvLen = 0;
            // Receive_Data_From_Dongle writes through a reference to element 0. TSA_Processing
            // then reads DataRecvLen values from this buffer, so a chunk has to fit in 61 values.
            double[] DataRecvArray = new double[61];
            byte ReturnValue;

            do
            {
                // DataRecvID is the absolute index of the chunk's first point, and DataRecvLen is
                // the number of points in the chunk. The handle is read from curTSADongle on every
                // pass.
                ReturnValue = Protocol.TSA2012API.Receive_Data_From_Dongle(curTSADongle.USBDongleInfo.DeviceHandle, ref DataRecvID, ref DataRecvArray[0], ref DataRecvLen);

                // A return value of 1 means a chunk arrived. Any other value clears the flag and
                // ends the loop.
                if (ReturnValue == 1)
                {
                    
                    // Processing runs on this worker thread and updates dblRawData and the
                    // analysis state. BeginInvoke then queues the chart refresh on the UI thread
                    // without waiting, passing the chunk's start index.
                    TSA_Processing(DataRecvID, DataRecvLen, DataRecvArray);

                    this.BeginInvoke(new TSA2012TeeChartInvoke(TSA2012_Refresh_Form), new Object[] { DataRecvID });
                }
                else
                {
                    bTSA2012ReceivingData = false;
                }
            } while (bTSA2012ReceivingData);
        }

        /// <summary>
        /// Clears the loop flag and then aborts the thread unless it is already in the Aborted
        /// state. It polls with 1-unit delays until IsAlive turns false, so the caller can rely on
        /// the thread being gone when this returns.
        /// </summary>
        private void Close_TSA2012_Receiving_Data_Thread()
        {
            bTSA2012ReceivingData = false;

            if (TSA2012ReceivingDataThread != null)
            {
                if (TSA2012ReceivingDataThread.ThreadState != System.Threading.ThreadState.Aborted)
                {
                    TSA2012ReceivingDataThread.Abort();
                    while (TSA2012ReceivingDataThread.IsAlive)
                    {
                        Common.Function.Delay(1);
                    }
                }
            }
        }

       private void TSA2012_DataArray_Initialize()
        {
            DataArrayMaxLength = 0;
        }

        /// <summary>
        /// Marks tracking runs when any of series 2, 3, 4 or 7 is active. When the highest point
        /// written equals the actual point count, a single scan stops the dongle and channel power
        /// is computed over dblRawData. For example, with 1000 actual points, a chunk at ID 960
        /// with length 40 sets DataArrayMaxLength to 1000 and meets the test.
        /// </summary>
        private void Function_Processing()
        {
            if (SpectralAnalysisNormalSeriesActiveFlag[2]
                     || SpectralAnalysisNormalSeriesActiveFlag[3]
                     || SpectralAnalysisNormalSeriesActiveFlag[4]
                     || SpectralAnalysisNormalSeriesActiveFlag[7])
            {
                Marks_Automatic_Tracking();
            }
            if (DataArrayMaxLength == Protocol.TSA2012.Get_Actual_Points(curTSADongle.TSA2012Para.Points))
            {
                if (bSingleScan)
                {
                    Auto_Stop_Dongle(ref curTSADongle);
                }

                SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.Calculate_ChannelPower(SpectrumAnalyzer.ChannelPower.ChannelPowerFunction.ChannelPower, dblRawData);
            }

        }

        /// <summary>
        /// Stores one chunk at its absolute positions in dblRawData and feeds each point to either
        /// the waterfall or the other analyses. It then runs the sweep-level checks and the
        /// occupied-bandwidth calculation.
        /// </summary>
        private void TSA_Processing(int _ID, int _DataLength, double[] _Data)
        {
            // Tracks the highest end index seen so far. For example, a chunk with ID 60 and length
            // 61 raises it to 121 unless it was already higher.
            DataArrayMaxLength = Math.Max(DataArrayMaxLength, (_ID + _DataLength));
            // The amplitude table value for the current setting is subtracted from each point
            // before it goes to the density calculation.
            double AmplitudeValue = DongleParameter.TSA2012.AmplitudeArray[curTSADongle.TSA2012Para.Amplitude];
            for (int iID = _ID; iID < _ID + _DataLength; iID++)
            {
                // UnitOffset is added to every stored point. _Data is read from index 0, while
                // dblRawData is written at the point's absolute index.
                dblRawData[iID] = _Data[iID - _ID] + UnitOffset;

                // While the waterfall is active only the waterfall row is built. Data_Processing,
                // density and the limit-line checks are skipped for that point.
                if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Waterfall)])
                {
                    SpectrumAnalyzer.Waterfall.WaterfallFunction.Make_yWaterfall(dblRawData[iID], iID, curTSADongle.TSA2012Para.Points);
                }
                else
                {
                    Data_Processing(iID);

                    if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Density)])
                    {
                        SpectrumAnalyzer.Density.DensityFunction.Make_yDensity(dblRawData[iID] - AmplitudeValue, iID, curTSADongle.TSA2012Para.Points, SpectrumAnalyzer.Density.DensityFunction.EscapeFactorCoefficient[curTSADongle.TSA2012Para.DensityEscapeFactorCoefficientIndex]);
                    }
                    
                    if (SpectrumAnalyzer.LimitLine.LimitLineFunction.IsLimitLineValid(SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines)
                        && SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw])
                    {
                        String TempInfoString = Get_LimitLine_Result_String(dblRawData[iID], iID, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines);
                        // Only a non-empty result replaces LimitLineFailInfoString. A passing
                        // point leaves the previous failure text in place.
                        if (TempInfoString != String.Empty)
                        {
                            LimitLineFailInfoString = TempInfoString;
                        }
                    }
                }
                
            }
            // This runs once per chunk, after all of the chunk's points have been stored.
            Function_Processing();

            if (SpectralAnalysisNormalSeriesActiveFlag[(int)(SpectralAnalysisNormalSeries.Waterfall)])
            {
                // The waterfall index advances only when this chunk ends exactly at the last
                // point. For example, with 1000 points that means a chunk at ID 940 with length
                // 60.
                if (Protocol.TSA2012.Get_Actual_Points(curTSADongle.TSA2012Para.Points) == _ID + _DataLength)
                {
                    SpectrumAnalyzer.Waterfall.WaterfallFunction.Update_CurrentWaterfallIndex();

                    refreshWaterfall = true;
                }
            }


            if (OccupiedBandwidthIsEnable())
            {
                // This fixed 1000-entry buffer is filled from the series that occupied bandwidth
                // is set to use.
                double[] tRawData = new double[1000];
                Get_DataArray(SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex, ref tRawData);
                SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.Calculate_OccupiedBandwidth(SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth, tRawData);
            }
        }

        /// <summary>
        /// Refresh repaints the label at once. The panel is then positioned, shown and raised.
        /// Stopping and restarting the timer gives each new message a full display period, even
        /// when a previous message is still up.
        /// </summary>
        private void Display_Message(String _MessageText)
        {
            lblMessage.Text = _MessageText;
            lblMessage.Refresh();
            Locate_Message_Display_Panel();
            pnlMessageDisplay.Visible = true;
            pnlMessageDisplay.BringToFront();
            tmrMessageDisplay.Stop();
            tmrMessageDisplay.Start();

        }

        private void tmrMessageDisplay_Elapsed(object sender, EventArgs e)
        {
            // The panel is hidden through BeginInvoke, so the change happens on the form's UI
            // thread whatever thread raises the timer event.
            this.BeginInvoke(new CloseMessagePanelInvoke(Close_Message_Panel));
        }

        private void Close_Message_Panel()
        {
            pnlMessageDisplay.Visible = false;
        }

        /// <summary>
        /// Maps each TSA2012 error to a message. Several codes share the same text: three give
        /// "Frequency is set wrong!" and four give "Command is wrong!". Any value not listed gives
        /// "Unknown Error!".
        /// </summary>
        private string Return_TSA2012_Error_Text(Protocol.TSA2012.ErrorType _error)
        {
            if (_error == Protocol.TSA2012.ErrorType.Everything_OK)
            {
                return "Command succeed!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Port_Fail)
            {
                return "USB port error!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.CalibrationFile_Inexistence)
            {
                return "Can not find calibration file!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.CalibrationFile_Format_Error)
            {
                return "Calibration file's format is wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Frequency_Error)
            {
                return "Frequency is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Step_Error)
            {
                return "Step is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Points_Error)
            {
                return "Scanning points is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.RBW_Error)
            {
                return "RBW is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Amplitude_Error)
            {
                return "Amplitude is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.SweepTime_Error)
            {
                return "Sweep time is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.ExternalAttenuator_Error)
            {
                return "External attenuator is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Frequency_Over_Band_Error)
            {
                return "Frequency is over band!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Frequency_Over_Bar_Error)
            {
                return "Frequency is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Calibration_Command_DataLength_Error)
            {
                return "Command is wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Calibration_Command_Format_Error)
            {
                return "Command is wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Calibration_Command_SubID_Error)
            {
                return "Command is wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Command_Format_Error)
            {
                return "Command is wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Dongle_Detached_Error)
            {
                return "Dongle has been detached!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Flash_Error)
            {
                return "Dongle's Flash is broken!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Frequency_850MHz_Rules_Error)
            {
                return "Frequency is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.Mode_Error)
            {
                return "Run mode is set wrong!";
            }
            else if (_error == Protocol.TSA2012.ErrorType.System_Busy)
            {
                return "Dongle is busy!";
            }
            else
            {
                return "Unknown Error!";
            }
        }

        private string Return_TSA2015_Error_Text(UInt16 _errorCode)
        {
            if (_errorCode == Convert.ToUInt16(Protocol.VSA2017VirtualCOM.ErrorType.Everything_OK))
            {
                return "Command succeed!";
            }
            // Any code other than success is shown as its enum member name. A number with no
            // matching member is printed as the number itself.
            return ((Protocol.VSA2017VirtualCOM.ErrorType)_errorCode).ToString();
        }

        /// <summary>
        /// Fills the axis tables used by the Set_*_Axis methods. Each range is computed as max
        /// minus increment times grid count, or min plus increment times grid count. For example,
        /// spectral index 0 gives 90 - 10 * 8 = 10, so 10..90, and Set_Spectral_Analysis_Left_Axis
        /// later replaces the max. Digital indices 0..4 and analog indices 0..1 match the chart
        /// getters below.
        /// </summary>
        private void TeeChart_Left_Axis_Initialize()
        {
            LeftAxisMaxValueOfSpectralAnalysis[0] = 90.0;
            LeftAxisIncrementOfSpectralAnalysis[0] = 10.0;
            LeftAxisGridPenCountOfSpectralAnalysis[0] = 8;

            LeftAxisMaxValueOfDigitalDemodulation[0] = 20000;
            LeftAxisIncrementOfDigitalDemodulation[0] = 4000;
            LeftAxisGridPenCountOfDigitalDemodulation[0] = 10;

            BottomAxisMinValueOfDigitalDemodulation[0] = 0;
            BottomAxisIncrementOfDigitalDemodulation[0] = 100;
            BottomAxisGridPenCountOfDigitalDemodulation[0] = 10;

            LeftAxisMaxValueOfDigitalDemodulation[1] = 20000;
            LeftAxisIncrementOfDigitalDemodulation[1] = 4000;
            LeftAxisGridPenCountOfDigitalDemodulation[1] = 10;

            BottomAxisMinValueOfDigitalDemodulation[1] = 0;
            BottomAxisIncrementOfDigitalDemodulation[1] = 100;
            BottomAxisGridPenCountOfDigitalDemodulation[1] = 10;

            // Digital index 2 gives a left range of 16000 - 2000 * 10 = -4000 up to 16000.
            LeftAxisMaxValueOfDigitalDemodulation[2] = 16000;
            LeftAxisIncrementOfDigitalDemodulation[2] = 2000;
            LeftAxisGridPenCountOfDigitalDemodulation[2] = 10;

            BottomAxisMinValueOfDigitalDemodulation[2] = 0;
            BottomAxisIncrementOfDigitalDemodulation[2] = 100;
            BottomAxisGridPenCountOfDigitalDemodulation[2] = 10;

            // Digital index 3 gives a left range of 40000 - 8000 * 10 = -40000 up to 40000.
            LeftAxisMaxValueOfDigitalDemodulation[3] = 40000;
            LeftAxisIncrementOfDigitalDemodulation[3] = 8000;
            LeftAxisGridPenCountOfDigitalDemodulation[3] = 10;

            BottomAxisMinValueOfDigitalDemodulation[3] = 0;
            BottomAxisIncrementOfDigitalDemodulation[3] = 100;
            BottomAxisGridPenCountOfDigitalDemodulation[3] = 10;

            LeftAxisMaxValueOfDigitalDemodulation[4] = 20000;
            LeftAxisIncrementOfDigitalDemodulation[4] = 4000;
            LeftAxisGridPenCountOfDigitalDemodulation[4] = 10;

            // Unlike the other indices, digital index 4 has a bottom axis centered on zero: -25000
            // + 5000 * 10 runs from -25000 to 25000. Its left axis runs from -20000 to 20000.
            BottomAxisMinValueOfDigitalDemodulation[4] = -25000;
            BottomAxisIncrementOfDigitalDemodulation[4] = 5000;
            BottomAxisGridPenCountOfDigitalDemodulation[4] = 10;


            LeftAxisMaxValueOfAnalogDemodulation[0] = 20000;
            LeftAxisIncrementOfAnalogDemodulation[0] = 4000;
            LeftAxisGridPenCountOfAnalogDemodulation[0] = 10;

            BottomAxisMinValueOfAnalogDemodulation[0] = 0;
            BottomAxisIncrementOfAnalogDemodulation[0] = 100;
            BottomAxisGridPenCountOfAnalogDemodulation[0] = 10;

            LeftAxisMaxValueOfAnalogDemodulation[1] = 20000;
            LeftAxisIncrementOfAnalogDemodulation[1] = 4000;
            LeftAxisGridPenCountOfAnalogDemodulation[1] = 10;


            BottomAxisMinValueOfAnalogDemodulation[1] = 0;
            BottomAxisIncrementOfAnalogDemodulation[1] = 100;
            BottomAxisGridPenCountOfAnalogDemodulation[1] = 10;
        }

        /// <summary>
        /// 儌乕僪張奐巒嵞曕帪
        /// Reset series data array.
        /// </summary>
        private void Spectral_Analysis_TeeChart_DisplayArea_Initialize(AxTeeChart.AxTChart _TeeChart)
        {
            // Clears the shape text of series 9 through 28, which is 20 series, so the chart must
            // have at least 29 series.
            for (Int32 iID = 9; iID < 29; iID++)
            {
                _TeeChart.Series(iID).asShape.Text.Clear();
            }
        }

        private void Series_Active_Flag_Initialize()
        {
            // The flag array's length bounds the loop, so the spectral chart needs at least that
            // many series. The flags give later code the active state without reading the chart.
            for (int i = 0; i < SpectralAnalysisNormalSeriesActiveFlag.Length; i++)
            {
                SpectralAnalysisNormalSeriesActiveFlag[i] = tchSpectralAnalysis.Series(i).Active;
            }
        }

        private void Set_Series_Active_And_Flag(int _seriesIndex, bool _status)
        {
            // Setting the chart and the flag together keeps the flags read by TSA_Processing and
            // Function_Processing in step with what is shown.
            tchSpectralAnalysis.Series(_seriesIndex).Active = _status;
            SpectralAnalysisNormalSeriesActiveFlag[_seriesIndex] = _status;
        }

        private AxTeeChart.AxTChart Get_Analog_Demodulation_Chart(int _CurrentChartIndexOfDemodulation)
        {
            // Index 0 returns the same tchIQRawData chart as the digital getter. Any other index
            // returns null, which the axis setters accept and then do nothing.
            if (_CurrentChartIndexOfDemodulation == 0)
            {
                return tchIQRawData;
            }
            else if (_CurrentChartIndexOfDemodulation == 1)
            {
                return tchAnalogDemodulationData;
            }
            else
            {
                return null;
            }
        }

        private AxTeeChart.AxTChart Get_Digital_Demodulation_Chart(int _CurrentChartIndexOfDemodulation)
        {
            // The indices 0..4 match the five rows of digital axis values set in
            // TeeChart_Left_Axis_Initialize. Any other index returns null.
            if (_CurrentChartIndexOfDemodulation == 0)
            {
                return tchIQRawData;
            }
            else if (_CurrentChartIndexOfDemodulation == 1)
            {
                return tchIQPhaseShift;
            }
            else if (_CurrentChartIndexOfDemodulation == 2)
            {
                return tchEVM;
            }
            else if (_CurrentChartIndexOfDemodulation == 3)
            {
                return tchEye;
            }
            else if (_CurrentChartIndexOfDemodulation == 4)
            {
                return tchConstellation;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The top of the axis comes from the amplitude table for the first product, or from
        /// Amplitude plus AdditionalValueForUnit for the second. The bottom is top minus increment
        /// times grid count; for example, a top of 0 with the defaults 10 and 8 gives -80..0. For
        /// any other product the previous top is kept.
        /// </summary>
        private void Set_Spectral_Analysis_Left_Axis(AxTeeChart.AxTChart _TeeChart, DongleParameter.TSADongleInfo _TSADongle)
        {
            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
            {
                LeftAxisMaxValueOfSpectralAnalysis[0] = DongleParameter.TSA2012.AmplitudeArray[_TSADongle.TSA2012Para.Amplitude];
            }
            else if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
            {
                LeftAxisMaxValueOfSpectralAnalysis[0] = _TSADongle.VSA2017Para.Amplitude + _TSADongle.VSA2017Para.AdditionalValueForUnit;
            }
            _TeeChart.Axis.Left.SetMinMax(
                LeftAxisMaxValueOfSpectralAnalysis[0] - LeftAxisIncrementOfSpectralAnalysis[0] * LeftAxisGridPenCountOfSpectralAnalysis[0],
                LeftAxisMaxValueOfSpectralAnalysis[0]);
            _TeeChart.Axis.Left.Increment = LeftAxisIncrementOfSpectralAnalysis[0];

            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
            {
                // SubHeader.Text[0] is overwritten in place, so the subheader must already hold at
                // least one line. The "0.#####" format shows the maximum with up to five decimals.
                _TeeChart.SubHeader.Text[0] = Constant.SpectralAnalysisAxisTitle[0]
                                                        + _TeeChart.Axis.Left.Maximum.ToString("0.#####")
                                                        + " [" + Unit.UnitConversion.AmplitudeUnit[_TSADongle.TSA2012Para.AmplitudeUnitIndex] + "]";
            }
            else if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
            {
                _TeeChart.SubHeader.Text[0] = Constant.SpectralAnalysisAxisTitle[0]
                                       + _TeeChart.Axis.Left.Maximum.ToString("0.#####")
                                       + " [" + Unit.UnitConversion.AmplitudeUnit[_TSADongle.VSA2017Para.AmplitudeUnitIndex] + "]";
            }
        }

        /// <summary>
        /// Does nothing when the chart is null. For example, index 4 gives a left axis from -20000
        /// to 20000 and a bottom axis from -25000 to 25000.
        /// </summary>
        private void Set_Digital_Demodulation_Diagram_Axis(AxTeeChart.AxTChart _TeeChart, int _index)
        {
            if (_TeeChart != null)
            {
                _TeeChart.Axis.Left.SetMinMax(LeftAxisMaxValueOfDigitalDemodulation[_index] - LeftAxisIncrementOfDigitalDemodulation[_index] * LeftAxisGridPenCountOfDigitalDemodulation[_index],
                                     LeftAxisMaxValueOfDigitalDemodulation[_index]);
                _TeeChart.Axis.Left.Increment = LeftAxisIncrementOfDigitalDemodulation[_index];

                _TeeChart.Axis.Bottom.SetMinMax(BottomAxisMinValueOfDigitalDemodulation[_index],
                                                BottomAxisMinValueOfDigitalDemodulation[_index] + BottomAxisIncrementOfDigitalDemodulation[_index] * BottomAxisGridPenCountOfDigitalDemodulation[_index]);
                _TeeChart.Axis.Bottom.Increment = BottomAxisIncrementOfDigitalDemodulation[_index];
            }
        }

        /// <summary>
        /// Works the same way as the digital setter but reads the analog tables. Indices 0 and 1
        /// both give a left axis of -20000..20000 and a bottom axis of 0..1000.
        /// </summary>
        private void Set_Analog_Demodulation_Diagram_Axis(AxTeeChart.AxTChart _TeeChart, int _index)
        {
            if (_TeeChart != null)
            {
                _TeeChart.Axis.Left.SetMinMax(LeftAxisMaxValueOfAnalogDemodulation[_index] - LeftAxisIncrementOfAnalogDemodulation[_index] * LeftAxisGridPenCountOfAnalogDemodulation[_index],
                                     LeftAxisMaxValueOfAnalogDemodulation[_index]);
                _TeeChart.Axis.Left.Increment = LeftAxisIncrementOfAnalogDemodulation[_index];

                _TeeChart.Axis.Bottom.SetMinMax(BottomAxisMinValueOfAnalogDemodulation[_index],
                                                BottomAxisMinValueOfAnalogDemodulation[_index] + BottomAxisIncrementOfAnalogDemodulation[_index] * BottomAxisGridPenCountOfAnalogDemodulation[_index]);
                _TeeChart.Axis.Bottom.Increment = BottomAxisIncrementOfAnalogDemodulation[_index];
            }
        }



        /// <summary>
        /// Cuts off extra decimals without rounding, using the current culture's decimal separator.
        /// A length of -1 returns the input unchanged. For example, "12.3456" with 2 finds the
        /// separator at index 2, ends at min(5, 7), and gives "12.34". With 0 the result is "12.",
        /// which keeps the separator.
        /// </summary>
        private String Keep_Decimal_Place(String _inString, Int32 _DecimalLength)
        {
            if (_DecimalLength == -1)
            {
                return _inString;
            }
            String OutputString = String.Empty;
            String DecimalMark = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            int DecimalMarkIndex = _inString.IndexOf(DecimalMark, 0);
            if (DecimalMarkIndex == -1)
            {
                OutputString = _inString;
            }
            else
            {
                int EndIndex = Math.Min(DecimalMarkIndex + _DecimalLength + 1, _inString.Length);
                OutputString = _inString.Substring(0, EndIndex);
            }

            return OutputString;
        }

        /// <summary>
        /// Rebuilds FrequencyArray as one value per display point. For the first product, the start
        /// is multiplied by 10 and each step is added without the resolution ratio. For the second
        /// product in PLL mode, start plus step times k is multiplied by FrequencyResolutionRatio.
        /// </summary>
        private void Create_Frequency_Array(DongleParameter.TSADongleInfo _TSADongle)
        {
            FrequencyArray.Clear();
            double StartFrequency = 0.0;
            double StepFrequency = 0.0;
            double SpanFrequency = 0.0;
            UInt32 TotalPoints = 0;
            double CenterFrequency = 0.0;

            if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[0])
            {
                StartFrequency = Convert.ToUInt64(_TSADongle.TSA2012Para.StartFrequency) * 10;
                StepFrequency = _TSADongle.TSA2012Para.Step;
                TotalPoints = _TSADongle.TSA2012Para.Points;
                for (int k = 0;
                      k < TotalPoints;
                      k++)
                {
                    FrequencyArray.Add(Convert.ToUInt64(StartFrequency + StepFrequency * k));
                }
            }
            else if (SpectrumAnalyzer.Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == SpectrumAnalyzer.Model.ProductName[1])
            {
                StartFrequency = Convert.ToDouble(_TSADongle.VSA2017Para.StartFrequency);
                if (DongleParameter.VSA2017.Get_Dongle_Working_Mode(_TSADongle) == DongleParameter.VSA2017.DongleWorkingMode.PLL)
                {
                    TotalPoints = _TSADongle.VSA2017Para.ptlPoints;
                    StepFrequency = Convert.ToDouble(_TSADongle.VSA2017Para.ptlStepFrequency);
                    for (int k = 0;
                      k < TotalPoints;
                      k++)
                    {
                        FrequencyArray.Add(Convert.ToUInt64((StartFrequency + StepFrequency * k) * DongleParameter.VSA2017.FrequencyResolutionRatio));
                    }
                }
                else
                {
                    // In the non-PLL mode, FFTDisplayPoints are spread across the span with a step
                    // of span / (points - 1), and every value is multiplied by the resolution
                    // ratio.
                    SpanFrequency = Convert.ToDouble(_TSADongle.VSA2017Para.SpanFrequency);
                    TotalPoints = DongleParameter.VSA2017.FFTDisplayPoints;
                    CenterFrequency = Convert.ToDouble(_TSADongle.VSA2017Para.CenterFrequency);
                    StepFrequency = SpanFrequency / Convert.ToDouble(TotalPoints - 1);


                    UInt32 pushFrequencyCounter = 0;
                    double freq = 0.0;
                    for (UInt32 k = 0; k < TotalPoints; k++)
                    {
                        // Every (points - 1) / 10 points, the value is recomputed exactly as start
                        // plus span/10 times counter, and the points in between add the step. This
                        // resets rounding drift from repeated addition. For example, 1001 points
                        // gives anchors at k = 0, 100, ... 1000.
                        if (k == ((TotalPoints - 1) / 10) * pushFrequencyCounter)
                        {
                            freq = StartFrequency + (SpanFrequency / 10) * pushFrequencyCounter;
                            FrequencyArray.Add(Convert.ToUInt64(freq * DongleParameter.VSA2017.FrequencyResolutionRatio));
                            pushFrequencyCounter++;
                        }
                        else
                        {
                            freq += StepFrequency;
                            FrequencyArray.Add(Convert.ToUInt64(freq * DongleParameter.VSA2017.FrequencyResolutionRatio));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns each stored frequency into text: the value is divided by FrequencyResolutionRatio,
        /// formatted with the unit, and a UInt64.MaxValue entry becomes a blank. Ticks fall every
        /// _LabelSpan points. If any tick label other than ticks 0, 5 and 10 is longer than 7
        /// characters, all of those other tick labels are blanked. For example, with _LabelSpan 100
        /// only the labels at k = 0, 500 and 1000 remain.
        /// </summary>
        private string[] Create_Frequency_Label(List<UInt64> _FrequencyArray, string _Unit, int _LabelSpan)
        {
            String[] FrequencyLabel = new String[_FrequencyArray.Count];
            bool SuppressLabel = false;
            for (int k = 0; k < _FrequencyArray.Count; k++)
            {
                if (_FrequencyArray[k] != UInt64.MaxValue)
                {
                    //for FullBand and ScanHalfBand (10MHz frequency resolution)
                    FrequencyLabel[k] = Keep_Decimal_Place(Convert.ToString(Unit.UnitConversion.ReturnValueWithUnit(Convert.ToDouble(_FrequencyArray[k]) / Convert.ToDouble(DongleParameter.VSA2017.FrequencyResolutionRatio), _Unit)), -1);
                }
                else
                {
                    FrequencyLabel[k] = " ";
                }

                // Only positions on a tick are checked. The labels at ticks 0, 5 and 10 never
                // trigger suppression.
                if (k % _LabelSpan == 0)
                {
                    int LabelIndex = k / _LabelSpan;
                    if (LabelIndex != 0 &&
                        LabelIndex != 5 &&
                        LabelIndex != 10)
                    {
                        if (FrequencyLabel[k].Length > 7)
                        {
                            SuppressLabel = true;
                        }
                    }
                }
            }
            // The second pass blanks the same in-between tick positions that the first pass
            // checked. Entries that are not on a tick are left as they are.
            if (SuppressLabel)
            {
                for (int k = FrequencyLabel.GetLowerBound(0);
                          k < FrequencyLabel.Length;
                          k++)
                {
                    if (k % _LabelSpan == 0)
                    {
                        int LabelIndex = k / _LabelSpan;
                        if (LabelIndex != 0 &&
                            LabelIndex != 5 &&
                            LabelIndex != 10)
                        {
                            FrequencyLabel[k] = " ";
                        }
                    }
                }
            }
            return FrequencyLabel;
        }
    }
}
