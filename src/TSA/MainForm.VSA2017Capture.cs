/*
 * Connects a selected spectrum-analyzer dongle to the form and runs its capture and display cycle.
 * Choosing a device loads its settings and preset, then sends a configuration command.
 * Send_TSA2015_Command_Process stops the dongle and both worker threads, sends a command packet,
 * and restarts the threads when bit 15 of ptlMode is set. The capture thread reads fixed-size
 * packets into a ring of slots in a pinned rxBuffer and checks each header. It turns power words
 * or I/Q samples into spectrum or demodulation arrays, then sets bRefreshChart. The refresh thread
 * polls that flag and runs TSA2015_Refresh_Chart on the UI thread, which reads the same shared
 * arrays the capture thread writes.
 */
using SpectrumAnalyzer;
using SpectrumAnalyzer.ChannelPower;
using SpectrumAnalyzer.Density;
using SpectrumAnalyzer.LimitLine;
using SpectrumAnalyzer.Marker;
using SpectrumAnalyzer.OccupiedBandwidth;
using SpectrumAnalyzer.Waterfall;
using System;
using System.IO;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;

namespace TSA
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Switches the form to the dongle chosen in the combo box. The outgoing settings are saved
		/// first and the matching TSADongle entry becomes curTSADongle. Its global settings and a
		/// preset are then read, and model-specific amplitude tables are rebuilt. The final
		/// Send_Command_Process call pushes the configuration to the device, so everything it sends
		/// must be set before that call.
		/// </summary>
		private void cboDeviceSerialNumber_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Saved before curTSADongle is replaced, so the settings written belong to the dongle
			// being left.
			this.Save_LastSetting_File();
			this.Set_Input_Controls_Invisible();
			this.lblDeviceStatus[0].Text = Model.DeviceStatus[0];
			this.lblDeviceName[0].Text = Model.Return_Device_Model(((System.Windows.Forms.ComboBox)sender).Text);
			this.lblSummary.Text = Model.Return_Product_Description(((System.Windows.Forms.ComboBox)sender).Text);
			// The combo text is the key for finding the TSADongle entry that becomes current.
			int dongleIndex = this.Return_TSADongle_SelectedIndex(((System.Windows.Forms.ComboBox)sender).Text);
			this.curTSADongle = this.TSADongle[dongleIndex];
			this.New_Dongle_Initialize();
			// Per-dongle subfolder, placed below the settings and preset folders for both the
			// global settings file and the preset file.
			string dongleInitPath = SystemFolder.FoldersOperation.Get_SubDirectory_Path(string.Empty, this.curTSADongle);
			// bLastSetting is filled by reference here and decides which preset subfolder is read
			// next.
			GlobalSettingsFile.Function.Read_Global_Settings_File(SystemFolder.FoldersOperation.SettingsFolderPath + SystemFolder.FoldersOperation.PresetFolderPath + dongleInitPath, ref this.bLastSetting);
			// Subfolder slot 0 of PresetSubFolderPath is read by default; when bLastSetting is
			// true, slot 6 is used instead.
			int presetSubFolderIndex = 0;
			if (this.bLastSetting)
			{
				presetSubFolderIndex = 6;
			}
			// Carries the current dongle and the shared marker, delta-marker and limit-line
			// objects into the preset reader, which takes the option by reference.
			PresetFiles.PresetFilesOption option = new PresetFiles.PresetFilesOption();
			option.TSADongle = this.curTSADongle;
			option.Marker = MarkFunction.MarkerOfSpectrumAnalyzer;
			option.DeltaMarker = MarkFunction.DeltaMarkerOfSpectrumAnalyzer;
			option.LimitLine = LimitLineFunction.LimitLines;
			PresetFiles.LoadPresetFiles.General.Read_Preset_File(SystemFolder.FoldersOperation.SettingsFolderPath + SystemFolder.FoldersOperation.PresetFolderPath + dongleInitPath + SystemFolder.FoldersOperation.PresetSubFolderPath[presetSubFolderIndex], ref option);
			// Runs after the preset read so it sees the loaded values.
			this.Set_After_Preset();
			// The frequency band and amplitude table are rebuilt only for the first product name.
			// curTSADongle is passed by reference so the index adjustment is written back into it.
			if (Model.Return_Product_Name(((System.Windows.Forms.ComboBox)sender).Text) == Model.ProductName[0])
			{
				DongleParameter.TSA2012.FrequencyBand = DongleParameter.TSA2012.Frequency_Band_Initialize(((System.Windows.Forms.ComboBox)sender).Text);
				DongleParameter.TSA2012.AmplitudeArray = DongleParameter.TSA2012.Make_Amplitude_Array(this.curTSADongle, DongleParameter.TSA2012.FrequencyBand);
				DongleParameter.TSA2012.Adjust_Amplitude_Index(ref this.curTSADongle);
			}
			this.Update_Second_Function_Panel(Convert.ToString(this.pnlSecondFunctionButtons.Tag));
			this.btnSystem[this.btnSystem.Length - 1].Text = CustomizeButtons.AllButtons.Return_Master_Switch_Button_Text(this.curTSADongle);
			// Only for the second product name are ID and SubID set to the configuration command
			// before sending. For other products, Send_Command_Process sees whatever values those
			// fields already hold.
			if (Model.Return_Product_Name(((System.Windows.Forms.ComboBox)sender).Text) == Model.ProductName[1])
			{
				this.ID = Convert.ToByte(Protocol.VSA2017VirtualCOM.CommandID.ConfigDongle);
				this.SubID = 32767;
			}
			this.Send_Command_Process(this.curTSADongle);
		}
		/// <summary>
		/// Starts the capture thread, which reads and processes packets, and the refresh thread,
		/// which redraws when bRefreshChart is set. Capture is a background thread at highest
		/// priority, so it does not keep the process alive. Refresh is a foreground thread at
		/// below-normal priority.
		/// </summary>
		private void Start_TSA2015_Receive_Data_Thread()
		{
			this.TSA2017CaptureIQThread = new Thread(new ThreadStart(this.Run_TSA2017_Capture_IQ_Thread));
			this.TSA2017CaptureIQThread.IsBackground = true;
			this.TSA2017CaptureIQThread.Priority = ThreadPriority.Highest;
			this.TSA2017CaptureIQThread.Start();
			this.TSA2017RefreshChartThread = new Thread(new ThreadStart(this.Run_TSA2017_Refresh_Chart));
			this.TSA2017RefreshChartThread.IsBackground = false;
			this.TSA2017RefreshChartThread.Priority = ThreadPriority.BelowNormal;
			this.TSA2017RefreshChartThread.SetApartmentState(ApartmentState.MTA);
			this.TSA2017RefreshChartThread.Start();
		}
		/// <summary>
		/// Checks a packet header at _offset in _rxBuffer. The first 12 bytes must all be zero, and
		/// bytes 14 and 15, read little-endian, must equal _dataLength; bytes 12 and 13 are not
		/// checked. Example: with 256 points, dataLength is 1024, so byte 14 must be 0 and byte 15
		/// must be 4. If _rxBufferLength is under 16, the length check is never reached and only
		/// the zero bytes decide the result.
		/// </summary>
		private bool Is_Correct_Packet(int _offset, int _rxBufferLength, byte[] _rxBuffer, ushort _dataLength)
		{
			for (int i = 0; i < _rxBufferLength; i++)
			{
				if (i < 12)
				{
					if (_rxBuffer[_offset + i] != 0)
					{
						return false;
					}
				}
				else if (i == 15)
				{
					// Low byte first: the length is byte 14 plus byte 15 times 256.
					if (_dataLength != Convert.ToUInt16(_rxBuffer[_offset + 14] + _rxBuffer[_offset + 15] * 256))
					{
						return false;
					}
					// Stops after the length check; payload bytes past 15 are not inspected.
					break;
				}
			}
			return true;
		}
		/// <summary>
		/// Body of the capture thread, looping until bCaptureIQThread is cleared. Each pass reads
		/// one packet of nSize bytes into the current slot and validates it. The packet is then
		/// decoded by byte 13 and fed to spectrum or demodulation processing. When the scan mode
		/// lets the frame through, it sets bRefreshChart for the refresh thread.
		/// </summary>
		public void Run_TSA2017_Capture_IQ_Thread()
		{
			// Set here, so clearing it in Close_TSA2015_Receive_Data_Thread ends the do-while
			// after the current read.
			this.bCaptureIQThread = true;
			int bytesRead = 0;
			Win32.OVERLAPPED lpOverlap = default(Win32.OVERLAPPED);
			// The handles are freed first because this method runs again each time the capture
			// thread restarts after a command.
			if (this.hRxDataBufferObject.IsAllocated)
			{
				this.hRxDataBufferObject.Free();
			}
			if (this.hIPhaseShiftPointObject.IsAllocated)
			{
				this.hIPhaseShiftPointObject.Free();
			}
			if (this.hQPhaseShiftPointObject.IsAllocated)
			{
				this.hQPhaseShiftPointObject.Free();
			}
			// The receive buffer and the phase-shift arrays are pinned for as long as the thread
			// runs. Reads go through raw pointers, and the eye diagram copies from pIPhaseShiftPointObject
			// and pQPhaseShiftPointObject, so these arrays must not be reallocated while pinned.
			this.hRxDataBufferObject = GCHandle.Alloc(this.rxBuffer, GCHandleType.Pinned);
			this.pRxDataBufferObject = this.hRxDataBufferObject.AddrOfPinnedObject();
			this.hIPhaseShiftPointObject = GCHandle.Alloc(this.iPhaseShiftPoint, GCHandleType.Pinned);
			this.pIPhaseShiftPointObject = this.hIPhaseShiftPointObject.AddrOfPinnedObject();
			this.hQPhaseShiftPointObject = GCHandle.Alloc(this.qPhaseShiftPoint, GCHandleType.Pinned);
			this.pQPhaseShiftPointObject = this.hQPhaseShiftPointObject.AddrOfPinnedObject();
			int packetOffset = 0;
			// These four values are copied once at thread start, so changes take effect only after
			// a restart, which Send_TSA2015_Command_Process performs. AmplitudeOffset and
			// ScanMode, by contrast, are read from curTSADongle on every packet.
			ushort ptlTxPoints = this.curTSADongle.VSA2017Para.ptlTxPoints;
			double referenceValue = this.curTSADongle.VSA2017Para.ReferenceValue;
			bool reverseFrequencyOfFFT = this.curTSADongle.VSA2017Para.ReverseFrequencyOfFFT;
			byte demodulationMode = this.curTSADongle.VSA2017Para.DemodulationMode;
			// A packet is a 16-byte header plus 4 bytes per point; for 256 points nSize is 1040
			// and dataLength is 1024.
			int nSize = this.curTSADongle.VSA2017Para.ptlTxPoints * 4 + 16;
			ushort dataLength = System.Convert.ToUInt16(this.curTSADongle.VSA2017Para.ptlTxPoints * 4);
			do
			{
				// Each read lands at offset packetOffset inside the pinned rxBuffer, so the buffer must
				// hold nSize times RxBufferTotal bytes. A short read is silently dropped and the
				// same slot is read again.
				Win32.Kernel.ReadFile(this.curTSADongle.USBDongleInfo.DeviceHandle, this.pRxDataBufferObject + packetOffset, nSize, ref bytesRead, ref lpOverlap);
				// Only complete packets are parsed.
				if (bytesRead == nSize)
				{
					if (this.Is_Correct_Packet(packetOffset, nSize, this.rxBuffer, dataLength))
					{
						// Trace output of header byte 12 and the slot offset.
						System.Console.WriteLine(string.Concat(new object[]
						{
							"*",
							this.rxBuffer[packetOffset + 12],
							" Addr:",
							packetOffset
						}));
						// Byte 13 selects the payload layout: 1 for 32-bit power words, 0 for
						// 16-bit I/Q pairs. Any other value leaves the point arrays untouched.
						int payloadType = this.rxBuffer[packetOffset + 13];
						// The payload follows the 16-byte header; point i occupies bytes 4*i to
						// 4*i+3 after it.
						int payloadOffset = packetOffset + 16;
						for (int i = 0; i < ptlTxPoints; i++)
						{
							if (payloadType == 1)
							{
								// Continuous mode (ScanMode 0) processes every packet. Other modes
								// process a packet only while SingleScanSwitchOn is set, and that
								// flag is cleared below once the frame is done.
								if (this.curTSADongle.VSA2017Para.ScanMode == 0 || (this.curTSADongle.VSA2017Para.ScanMode != 0 && this.SingleScanSwitchOn))
								{
									// The four bytes form a little-endian word, converted to
									// decibels with 10*log10 and shifted by the reference value
									// and offset. Example: a word of 1000000 gives 60, so with
									// referenceValue 100 and offset 0 the point is -40.
									double amplitude = 10.0 * System.Math.Log10(unchecked((double)(this.rxBuffer[i * 4 + payloadOffset] + this.rxBuffer[i * 4 + 1 + payloadOffset] * 256 + this.rxBuffer[i * 4 + 2 + payloadOffset] * 256 * 256 + this.rxBuffer[i * 4 + 3 + payloadOffset] * 256 * 256 * 256))) - referenceValue + this.curTSADongle.VSA2017Para.AmplitudeOffset;
									// With the waterfall active, points go only to the waterfall
									// buffer; raw, max, average and density data are not updated
									// for that frame.
									if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Waterfall])
									{
										WaterfallFunction.Make_yWaterfall(amplitude, i, ptlTxPoints);
									}
									else
									{
										// The raw trace is stored shifted up by the left axis
										// maximum, while density receives the unshifted amplitude.
										this.dblRawData[i] = amplitude + this.LeftAxisMaxValueOfSpectralAnalysis[0];
										this.Data_Processing(i);
										if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Density])
										{
											DensityFunction.Make_yDensity(amplitude, i, ptlTxPoints, DensityFunction.EscapeFactorCoefficient[this.curTSADongle.VSA2017Para.DensityEscapeFactorCoefficientIndex]);
										}
									}
								}
							}
							else if (payloadType == 0)
							{
								// The cast to short reads the 16 bits as signed: bytes 0xFF and
								// 0xFF give 65535, stored as -1.
								this.iPoint[i] = (short)(this.rxBuffer[i * 4 + payloadOffset] + this.rxBuffer[i * 4 + 1 + payloadOffset] * 256);
								this.qPoint[i] = (short)(this.rxBuffer[i * 4 + 2 + payloadOffset] + this.rxBuffer[i * 4 + 3 + payloadOffset] * 256);
							}
						}
						// I/Q frames are handled only after the whole frame is unpacked, because
						// FFT and demodulation need every point.
						if (payloadType == 0)
						{
							// With no demodulation, the I/Q frame is shown as a spectrum through
							// FFT_Convert, under the same scan-mode gate as power frames.
							if (demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null))
							{
								if (this.curTSADongle.VSA2017Para.ScanMode == 0 || (this.curTSADongle.VSA2017Para.ScanMode != 0 && this.SingleScanSwitchOn))
								{
									this.FFT_Convert(this.iPoint, this.qPoint, this.dblRBW, reverseFrequencyOfFFT);
								}
							}
							else if (demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
							{
								if (this.curTSADongle.VSA2017Para.AutoPhaseShift)
								{
								}
								else
								{
									// In manual mode the rotation angle comes from ShiftPhase.
									this.phase = this.curTSADongle.VSA2017Para.ShiftPhase;
								}
								// Rotates the samples by phase into iPhaseShiftPoint and
								// qPhaseShiftPoint, the pinned arrays the eye diagram reads
								// through raw pointers.
								DSP.VSA2017.Make_IQ_Dephasing(this.iPoint, this.qPoint, ptlTxPoints, this.phase, ref this.iPhaseShiftPoint, ref this.qPhaseShiftPoint);
								double[] demodulatedData = DSP.VSA2017.Excute_Analog_Demodulation((DongleParameter.VSA2017.DemodulationMode)demodulationMode, this.iPhaseShiftPoint, this.qPhaseShiftPoint, ptlTxPoints);
								// The demodulated trace goes through the FIR filter with the
								// shared analog coefficients; the filtered array is what the chart
								// draws.
								this.AnalogDemodulationData = DSP.VSA2017.Excute_FIR_Module(DSP.VSA2017.AnalogDemodulationFIRCoefficient, DSP.VSA2017.AnalogDemodulationFIRCoefficient.Length, demodulatedData, demodulatedData.Length);
							}
							else if (demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
							{
								if (this.curTSADongle.VSA2017Para.AutoPhaseShift)
								{
									// Automatic mode estimates the rotation from the raw samples
									// for the chosen modulation, using the samples-per-symbol
									// setting.
									this.phase = DSP.VSA2017.Get_Phase_Of_Digital_Demodulation((DongleParameter.VSA2017.DemodulationMode)demodulationMode, this.iPoint, this.qPoint, ptlTxPoints, Convert.ToInt32(this.curTSADongle.VSA2017Para.SamplesDividedBySymbol));
								}
								else
								{
									this.phase = this.curTSADongle.VSA2017Para.ShiftPhase;
								}
								DSP.VSA2017.Make_IQ_Dephasing(this.iPoint, this.qPoint, ptlTxPoints, this.phase, ref this.iPhaseShiftPoint, ref this.qPhaseShiftPoint);
								// EVM, the per-point visibility flags and the running average are
								// written back by reference. The EVM and constellation views of
								// the refresh method draw them.
								DSP.VSA2017.Calculate_EVM((DongleParameter.VSA2017.DemodulationMode)demodulationMode, this.iPhaseShiftPoint, this.qPhaseShiftPoint, ptlTxPoints, ref this.EVM, ref this.EVMPointVisible, ref this.EVM_AVE);
							}
						}
						// The frame is complete here. Finishing work uses the same gate, so
						// single-scan mode gives one redraw per trigger.
						if (this.curTSADongle.VSA2017Para.ScanMode == 0 || (this.curTSADongle.VSA2017Para.ScanMode != 0 && this.SingleScanSwitchOn))
						{
							// Cleared so later packets are skipped until another single scan is
							// triggered.
							this.SingleScanSwitchOn = false;
							if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Waterfall])
							{
								// Advances the waterfall row only after every point of the frame
								// has been written.
								WaterfallFunction.Update_CurrentWaterfallIndex();
							}
							if (this.ChannelPowerIsEnable())
							{
								// Channel power and occupied bandwidth each copy their chosen
								// series through Get_DataArray into a fresh 1000-element buffer
								// before calculating.
								double[] channelPowerData = new double[1000];
								this.Get_DataArray(ChannelPowerFunction.ChannelPower.SeriesIndex, ref channelPowerData);
								ChannelPowerFunction.Calculate_ChannelPower(ChannelPowerFunction.ChannelPower, channelPowerData);
							}
							if (this.OccupiedBandwidthIsEnable())
							{
								double[] occupiedBandwidthData = new double[1000];
								this.Get_DataArray(OccupiedBandwidthFunction.OccupiedBandwidth.SeriesIndex, ref occupiedBandwidthData);
								OccupiedBandwidthFunction.Calculate_OccupiedBandwidth(OccupiedBandwidthFunction.OccupiedBandwidth, occupiedBandwidthData);
							}
							// Signals the refresh thread. The flag is a plain field, so one redraw
							// can cover several frames.
							this.bRefreshChart = true;
						}
						// Moves to the next ring slot; with 4 slots of 1040 bytes the offsets run
						// 0, 1040, 2080, 3120, then back to 0. A failed header check leaves the
						// offset unchanged, so the same slot is reused.
						packetOffset += nSize;
						if (packetOffset >= nSize * Protocol.VSA2017VirtualCOM.RxBufferTotal)
						{
							packetOffset = 0;
						}
					}
					else
					{
						System.Console.WriteLine("xxxxxx - error");
					}
				}
			}
			while (this.bCaptureIQThread);
		}
		/// <summary>
		/// Polls bRefreshChart until bRefreshChartThread is cleared. The flag is cleared before the
		/// redraw is requested, so a frame finished during drawing sets it again and causes another
		/// pass. BeginInvoke followed by EndInvoke runs TSA2015_Refresh_Chart on the UI thread and
		/// blocks this thread until it returns.
		/// </summary>
		private void Run_TSA2017_Refresh_Chart()
		{
			this.bRefreshChartThread = true;
			do
			{
				if (this.bRefreshChart)
				{
					this.bRefreshChart = false;
					this.EndInvoke(this.BeginInvoke(new MainForm.TSA2015RefreshChartInvoke(this.TSA2015_Refresh_Chart), new object[]
					{
						this.curTSADongle
					}));
				}
			}
			while (this.bRefreshChartThread);
		}
		/// <summary>
		/// Pushes the latest frame into the charts on the UI thread. With no demodulation it draws
		/// the spectrum views: traces, density and waterfall grids, markers, the limit-line header
		/// and bandwidth lines. Otherwise it draws the views selected by
		/// DemodulationSeriesActiveFlag: I/Q samples, analog or phase-shifted traces, EVM, eye and
		/// constellation.
		/// </summary>
		private void TSA2015_Refresh_Chart(DongleParameter.TSADongleInfo _TSADongle)
		{
			ushort ptlTxPoints = _TSADongle.VSA2017Para.ptlTxPoints;
			byte demodulationMode = _TSADongle.VSA2017Para.DemodulationMode;
			if (demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.Null))
			{
				if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw])
				{
					// Series 2, 3 and 4 of tchSpectralAnalysis hold the raw, average and max
					// traces, matching the flag indices checked.
					this.tchSpectralAnalysis.Series(2).AddArray(ptlTxPoints, this.dblRawData, System.Reflection.Missing.Value);
				}
				if (this.SpectralAnalysisNormalSeriesActiveFlag[3])
				{
					this.tchSpectralAnalysis.Series(3).AddArray(ptlTxPoints, this.dblAverageData, System.Reflection.Missing.Value);
				}
				if (this.SpectralAnalysisNormalSeriesActiveFlag[4])
				{
					this.tchSpectralAnalysis.Series(4).AddArray(ptlTxPoints, this.dblMaxData, System.Reflection.Missing.Value);
				}
				if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Density])
				{
					DensityFunction.Assign_to_yDensityObject();
					// 200000 ticks is 20 ms, which throttles colour-grid redraws to at most about
					// 50 per second. Density and waterfall share lastColorGridRefreshTime, so one can hold back the
					// other.
					if ((System.DateTime.Now.Ticks - this.lastColorGridRefreshTime.Ticks) > 200000L)
					{
						this.lastColorGridRefreshTime = System.DateTime.Now;
						this.tchSpectralAnalysis.Series(1).asColorGrid.AddArrayXYZ(DensityFunction.xDensityObject, DensityFunction.yDensityObject, DensityFunction.zDensityObject);
					}
				}
				if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Waterfall])
				{
					WaterfallFunction.Assign_to_WaterfallObject();
					if ((System.DateTime.Now.Ticks - this.lastColorGridRefreshTime.Ticks) > 200000L)
					{
						this.lastColorGridRefreshTime = System.DateTime.Now;
						this.tchWaterfallSpectralAnalysis.Series(0).asColorGrid.AddArrayXYZ(WaterfallFunction.xWaterfallObject, WaterfallFunction.yWaterfallObject, WaterfallFunction.zWaterfallObject);
					}
				}
				// Marker tracking and display-area updates run when any of series 2, 3, 4 or 7 is
				// shown.
				if (this.SpectralAnalysisNormalSeriesActiveFlag[2] || this.SpectralAnalysisNormalSeriesActiveFlag[3] || this.SpectralAnalysisNormalSeriesActiveFlag[4] || this.SpectralAnalysisNormalSeriesActiveFlag[7])
				{
					this.Marks_Automatic_Tracking();
					this.Update_Spectral_Analysis_TeeChart_Display_Area();
					// The header is rebuilt on every redraw and shows only the current limit-line
					// text.
					this.tchSpectralAnalysis.Header.Text.Clear();
					if (this.LimitLineFailInfoString != string.Empty)
					{
						this.tchSpectralAnalysis.Header.Text.Add(this.LimitLineFailInfoString);
					}
					if (this.OccupiedBandwidthIsEnable())
					{
						// The last two series are shapes used as vertical lines. X0 and X1 are set
						// equal, placing one line at each occupied-bandwidth edge coordinate.
						this.tchSpectralAnalysis.Series(this.tchSpectralAnalysis.SeriesCount - 1).asShape.X0 = (double)OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[0];
						this.tchSpectralAnalysis.Series(this.tchSpectralAnalysis.SeriesCount - 1).asShape.X1 = (double)OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[0];
						this.tchSpectralAnalysis.Series(this.tchSpectralAnalysis.SeriesCount - 2).asShape.X0 = (double)OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[1];
						this.tchSpectralAnalysis.Series(this.tchSpectralAnalysis.SeriesCount - 2).asShape.X1 = (double)OccupiedBandwidthFunction.OccupiedBandwidth.Coordinate[1];
					}
				}
			}
			else
			{
				if (this.DemodulationSeriesActiveFlag[0])
				{
					this.tchIQRawData.Series(0).AddArray(ptlTxPoints, this.iPoint, System.Reflection.Missing.Value);
					this.tchIQRawData.Series(1).AddArray(ptlTxPoints, this.qPoint, System.Reflection.Missing.Value);
				}
				if (this.DemodulationSeriesActiveFlag[1])
				{
					if (demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM))
					{
						this.tchAnalogDemodulationData.Series(0).AddArray(this.AnalogDemodulationData.Length, this.AnalogDemodulationData, System.Reflection.Missing.Value);
					}
					else if (demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK) || demodulationMode == System.Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK))
					{
						this.tchIQPhaseShift.Series(0).AddArray(ptlTxPoints, this.iPhaseShiftPoint, System.Reflection.Missing.Value);
						this.tchIQPhaseShift.Series(1).AddArray(ptlTxPoints, this.qPhaseShiftPoint, System.Reflection.Missing.Value);
					}
				}
				if (this.DemodulationSeriesActiveFlag[2])
				{
					// Series 0 is cleared and refilled with only the points whose EVMPointVisible
					// flag is set, with x as the sample index.
					this.tchEVM.Series(0).Clear();
					for (int i = 0; i < this.EVM.Length; i++)
					{
						if (this.EVMPointVisible[i])
						{
							this.tchEVM.Series(0).AddXY((double)i, this.EVM[i], string.Empty, Convert.ToUInt32(65535));
						}
					}
					// Series 1 takes ptlTxPoints values of the EVM average.
					this.tchEVM.Series(1).AddArray(ptlTxPoints, this.EVM_AVE, System.Reflection.Missing.Value);
					this.Update_EVM_TeeChart_Display_Area();
				}
				if (this.DemodulationSeriesActiveFlag[3])
				{
					int eyeSeriesIndex = 0;
					int eyeTracePoints = this.curTSADongle.VSA2017Para.SymbolDisplayNumberOfDigitalDemodulation;
					// Each symbol spans eyeTracePoints points. The shifts by 3 turn point counts into byte
					// offsets, because the eye copy reads 8-byte doubles through the pinned
					// pointers.
					int eyeTraceBytes = eyeTracePoints << 3;
					int startOffset = 0;
					for (int j = 1; j < ptlTxPoints; j++)
					{
						if (this.iPhaseShiftPoint[j] >= 0.0 && this.iPhaseShiftPoint[j - 1] < 0.0)
						{
							startOffset = j;
							break;
						}
					}
					// Converted to a byte offset: a start index of 5 becomes 40.
					startOffset <<= 3;
					double[] eyeTrace = new double[eyeTracePoints];
					for (int k = 0; k < (ptlTxPoints - (startOffset >> 3)) / eyeTracePoints; k++)
					{
						Marshal.Copy(this.pIPhaseShiftPointObject + (k * eyeTraceBytes + startOffset), eyeTrace, 0, eyeTracePoints);
						this.tchEye.Series(eyeSeriesIndex++).AddArray(eyeTracePoints, eyeTrace, System.Reflection.Missing.Value);
						Marshal.Copy(this.pQPhaseShiftPointObject + (k * eyeTraceBytes + startOffset), eyeTrace, 0, eyeTracePoints);
						this.tchEye.Series(eyeSeriesIndex++).AddArray(eyeTracePoints, eyeTrace, System.Reflection.Missing.Value);
					}
				}
				if (this.DemodulationSeriesActiveFlag[4])
				{
					this.tchConstellation.Series(0).AddArray(ptlTxPoints, this.qPhaseShiftPoint, this.iPhaseShiftPoint);
					this.tchConstellation.Series(1).Clear();
					for (int l = 0; l < this.EVM.Length; l++)
					{
						if (this.EVMPointVisible[l])
						{
							this.tchConstellation.Series(1).AddXY(this.iPhaseShiftPoint[l], this.qPhaseShiftPoint[l], string.Empty, Convert.ToUInt32(9922797));
						}
					}
					this.Update_Constellation_TeeChart_Display_Area();
				}
			}
		}
		/// <summary>
		/// Returns block _index of _length elements from iqPoint; with _index 2 and _length 8 it
		/// copies elements 16 to 23. iqPoint must hold at least (_index+1)*_length elements.
		/// </summary>
		private double[] Get_Eye_Series(double[] iqPoint, int _index, int _length)
		{
			double[] array = new double[_length];
			for (int i = 0; i < _length; i++)
			{
				array[i] = iqPoint[i + _index * _length];
			}
			return array;
		}
		/// <summary>
		/// Stops both worker threads by clearing their loop flags, aborting them and waiting until
		/// each reports Aborted or Stopped. A null thread or one already in the Aborted state is
		/// skipped.
		/// </summary>
		private void Close_TSA2015_Receive_Data_Thread(byte _mode)
		{
			// The refresh thread is stopped before the capture thread so it is not left waiting on
			// a frame. Each abort is busy-waited until the thread has ended.
			this.bRefreshChartThread = false;
			if (this.TSA2017RefreshChartThread != null && this.TSA2017RefreshChartThread.ThreadState != System.Threading.ThreadState.Aborted)
			{
				this.TSA2017RefreshChartThread.Abort();
				while ((this.TSA2017RefreshChartThread.ThreadState & (System.Threading.ThreadState.Aborted | System.Threading.ThreadState.Stopped)) == 0)
				{
					Common.Function.Delay(1u);
				}
			}
			this.bCaptureIQThread = false;
			if (this.TSA2017CaptureIQThread != null && this.TSA2017CaptureIQThread.ThreadState != System.Threading.ThreadState.Aborted)
			{
				this.TSA2017CaptureIQThread.Abort();
				while ((this.TSA2017CaptureIQThread.ThreadState & (System.Threading.ThreadState.Aborted | System.Threading.ThreadState.Stopped)) == 0)
				{
					Common.Function.Delay(1u);
				}
			}
		}
		/// <summary>
		/// Full reconfiguration. The dongle is stopped and both threads closed first, so the
		/// capture thread is not reading from the device while the command and its acknowledgement
		/// use the handle and rxBuffer. The FFT window is then rebuilt and the launch state reset.
		/// Next the packet is built into txBuffer, logged to command.txt and sent. A non-zero send
		/// result makes the acknowledgement be parsed and its error text shown.
		/// </summary>
		private void Send_TSA2015_Command_Process(DongleParameter.TSADongleInfo _TSADongle, byte _ID, ushort _SubID)
		{
			this.Stop_TSA2015_Dongle(_TSADongle);
			this.Close_TSA2015_Receive_Data_Thread(255);
			// dblRBW holds the window FFT_Convert multiplies each sample by. It is rebuilt before
			// the threads restart because the capture thread reads it on every I/Q frame.
			this.dblRBW = DSP.VSA2017.Make_FFT_FIR(_TSADongle.VSA2017Para.RBWWindowParameterOfFFT);
			this.Dongle_Launch_Initialize(_TSADongle);
			ushort length = Protocol.VSA2017VirtualCOM.Make_Command_Packet(_TSADongle, _ID, _SubID, ref this.txBuffer);
			this.Write_Para_to_File(SystemFolder.FoldersOperation.MasterFolderPath + "\\command.txt", _TSADongle);
			if (this.Send_TSA2015_Command_Packet(_TSADongle.USBDongleInfo.DeviceHandle, this.txBuffer, length) != 0)
			{
				ushort errorCode = this.Analyse_Ack_Packet(_TSADongle.USBDongleInfo.DeviceHandle, _ID, this.rxBuffer);
				this.Display_Message(this.Return_TSA2015_Error_Text(errorCode));
			}
			// Capture restarts only when bit 15 (0x8000) of ptlMode is set.
			if ((_TSADongle.VSA2017Para.ptlMode & 32768) != 0)
			{
				this.Start_TSA2015_Receive_Data_Thread();
			}
		}
		/// <summary>
		/// Writes the parameters as "name;value" lines, one per parameter, replacing any existing
		/// file. Mode is written in hexadecimal, so a ptlMode of 32768 appears as "Mode;8000".
		/// </summary>
		private void Write_Para_to_File(string _FilePath, DongleParameter.TSADongleInfo _TSADongle)
		{
			StreamWriter streamWriter = new StreamWriter(_FilePath);
			streamWriter.WriteLine("Freq;" + _TSADongle.VSA2017Para.ptlFrequency);
			streamWriter.WriteLine("Step;" + _TSADongle.VSA2017Para.ptlStepFrequency);
			streamWriter.WriteLine("Point;" + _TSADongle.VSA2017Para.ptlPoints);
			streamWriter.WriteLine("Mode;" + Convert.ToString((int)_TSADongle.VSA2017Para.ptlMode, 16));
			streamWriter.WriteLine("Main Interval;" + _TSADongle.VSA2017Para.ptlMainPeriod);
			streamWriter.WriteLine("ADC Prescaler;" + _TSADongle.VSA2017Para.ptlADCTrgoPrescaler);
			streamWriter.WriteLine("ADC Interval;" + _TSADongle.VSA2017Para.ptlADCTrgoPeriod);
			streamWriter.WriteLine("sample buffer;" + _TSADongle.VSA2017Para.ptlSampleBufferSize);
			streamWriter.WriteLine("tx points;" + _TSADongle.VSA2017Para.ptlTxPoints);
			streamWriter.WriteLine("cic loop count;" + _TSADongle.VSA2017Para.ptlCICLoopCount);
			streamWriter.WriteLine("cic delay count;" + _TSADongle.VSA2017Para.ptlCICDelayCount);
			streamWriter.WriteLine("cic shift count;" + _TSADongle.VSA2017Para.ptlCICShiftCount);
			streamWriter.WriteLine("rbw table index;" + _TSADongle.VSA2017Para.ptlRBWTableIndex);
			streamWriter.WriteLine("vbw table index;" + _TSADongle.VSA2017Para.ptlVBWTableIndex);
			streamWriter.WriteLine("attn;" + _TSADongle.VSA2017Para.ptlAttn);
			streamWriter.WriteLine("amp pin;" + _TSADongle.VSA2017Para.ptlSetAmplitudePin);
			streamWriter.WriteLine("vgc;" + _TSADongle.VSA2017Para.ptlVGCPara);
			streamWriter.WriteLine("dds variable;" + _TSADongle.VSA2017Para.ptlDDSVariable);
			streamWriter.WriteLine("dds inc;" + _TSADongle.VSA2017Para.ptlDDSIncrement);
			streamWriter.WriteLine("dds number;" + _TSADongle.VSA2017Para.ptlDDSNumber);
			streamWriter.WriteLine("max2112 xtal;" + _TSADongle.VSA2017Para.ptlMax2112XTALDividerRegister);
			streamWriter.WriteLine("max2112 lowpass;" + _TSADongle.VSA2017Para.ptlMax2112LowpassFilterRegister);
			streamWriter.WriteLine("max2112 control;" + _TSADongle.VSA2017Para.ptlMax2112ControlRegister);
			streamWriter.WriteLine("pll delay timer;" + _TSADongle.VSA2017Para.ptlPllDelayPeriod);
			streamWriter.WriteLine("sample index;" + _TSADongle.VSA2017Para.ptlSampleIndex);
			streamWriter.Close();
		}
		private void FFT_Convert(short[] _iPoint, short[] _qPoint, double[] _FIR, bool _blReverse)
		{
			Complex[] windowedIQ = new Complex[DongleParameter.VSA2017.FFTCaculationPoints];
			for (int i = 0; i < DongleParameter.VSA2017.FFTCaculationPoints; i++)
			{
				windowedIQ[i] = new Complex(_qPoint[i] * _FIR[i], _iPoint[i] * _FIR[i]);
			}
			Complex[] spectrum = DSP.VSA2017.FFT_Formula(windowedIQ, DongleParameter.VSA2017.FFTCaculationPoints);
			for (int j = 0; j < DongleParameter.VSA2017.FFTDisplayPoints; j++)
			{
				int binIndex = j;
				if (_blReverse)
				{
					// Reverse order reads bins from the top: if FFTCaculationPoints were 1024,
					// display point 0 takes bin 1023 and point 1 takes bin 1022.
					binIndex = DongleParameter.VSA2017.FFTCaculationPoints - j - 1;
				}
				// Uses 20*log10 because the FFT magnitude is an amplitude, whereas the packet
				// power words use 10*log10.
				double amplitude = 20.0 * System.Math.Log10(spectrum[binIndex].Magnitude) - this.curTSADongle.VSA2017Para.ReferenceValue + this.curTSADongle.VSA2017Para.AmplitudeOffset;
				if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Waterfall])
				{
					WaterfallFunction.Make_yWaterfall(amplitude, j, DongleParameter.VSA2017.FFTDisplayPoints);
				}
				else
				{
					this.dblRawData[j] = amplitude + this.LeftAxisMaxValueOfSpectralAnalysis[0];
					this.Data_Processing(j);
					if (this.SpectralAnalysisNormalSeriesActiveFlag[(int)Common.SpectralAnalysisNormalSeries.Density])
					{
						DensityFunction.Make_yDensity(amplitude, j, DongleParameter.VSA2017.FFTDisplayPoints, DensityFunction.EscapeFactorCoefficient[this.curTSADongle.VSA2017Para.DensityEscapeFactorCoefficientIndex]);
					}
				}
			}
		}
		/// <summary>
		/// Resets both accumulators so the max hold and the 16-slot average start over.
		/// </summary>
		private void DataArray_Initialize()
		{
			this.MaxDataArray_Initialize();
			this.AverageDataArray_Initialize();
		}
		private void MaxDataArray_Initialize()
		{
			for (int i = this.dblMaxData.GetLowerBound(0); i < this.dblMaxData.Length; i++)
			{
				// double.MinValue makes the first Math.Max in Data_Processing take the raw value.
				this.dblMaxData[i] = double.MinValue;
			}
		}
		private void AverageDataArray_Initialize()
		{
			// Every averaging slot is marked empty with double.MinValue, and Data_Processing skips
			// slots holding that value.
			for (int i = this.dblAverageArray.GetLowerBound(0); i <= this.dblAverageArray.GetUpperBound(0); i++)
			{
				for (int j = this.dblAverageArray.GetLowerBound(1); j <= this.dblAverageArray.GetUpperBound(1); j++)
				{
					this.dblAverageArray[i, j] = double.MinValue;
				}
			}
			// Write pointers go back to slot 0.
			for (int k = this.intAverageArrayDPTR.GetLowerBound(0); k < this.intAverageArrayDPTR.Length; k++)
			{
				this.intAverageArrayDPTR[k] = 0;
			}
		}
		/// <summary>
		/// Updates the accumulators for one point of dblRawData, then checks that point against the
		/// limit line. For the first product name, max and average are always kept. For the second,
		/// each is kept only while its series is shown: flag 4 for max, flag 3 for average.
		/// </summary>
		private void Data_Processing(int _DataIndex)
		{
			if ((this.SpectralAnalysisNormalSeriesActiveFlag[4] && Model.Return_Product_Name(this.curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[1]) || Model.Return_Product_Name(this.curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[0])
			{
				this.dblMaxData[_DataIndex] = System.Math.Max(this.dblMaxData[_DataIndex], this.dblRawData[_DataIndex]);
			}
			if ((this.SpectralAnalysisNormalSeriesActiveFlag[3] && Model.Return_Product_Name(this.curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[1]) || Model.Return_Product_Name(this.curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[0])
			{
				// Each point's average is a ring of 16 slots. The new value overwrites the slot at
				// the point's pointer, and the pointer then advances with bounds 0 and 15.
				this.dblAverageArray[_DataIndex, this.intAverageArrayDPTR[_DataIndex]] = this.dblRawData[_DataIndex];
				this.intAverageArrayDPTR[_DataIndex] = Common.Function.Variable_Increament_with_Loop(this.intAverageArrayDPTR[_DataIndex], 0, 15, 1);
				double sum = 0.0;
				int count = 0;
				// Only filled slots count: after frames of -50, -52 and -54 the sum is -156 over 3
				// slots, giving -52.
				for (int i = 0; i < 16; i++)
				{
					if (this.dblAverageArray[_DataIndex, i] > double.MinValue)
					{
						sum += this.dblAverageArray[_DataIndex, i];
						count++;
					}
				}
				this.dblAverageData[_DataIndex] = sum / count;
			}
			// Runs only with a valid limit line and the raw series shown. A non-empty result
			// replaces LimitLineFailInfoString, while an empty one leaves the earlier text, so the
			// header keeps showing the last failure.
			if (LimitLineFunction.IsLimitLineValid(LimitLineFunction.LimitLines) && this.SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw])
			{
				string limitLine_Result_String = this.Get_LimitLine_Result_String(this.dblRawData[_DataIndex], _DataIndex, LimitLineFunction.LimitLines);
				if (limitLine_Result_String != string.Empty)
				{
					this.LimitLineFailInfoString = limitLine_Result_String;
				}
			}
		}
	}
}
