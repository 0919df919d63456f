using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

using Common;
using DeviceManagement;
using ChannelPower = SpectrumAnalyzer.ChannelPower;
using LimitLine = SpectrumAnalyzer.LimitLine;
using Protocol;
using SpectrumAnalyzer;

namespace TSA
{
    public partial class MainForm : Form
    {

        #region  -- Channel Power Function Part --

        /// <summary>
        /// This function is to control the channel power function.
        /// </summary>
        /// <param name="_TeeChart">The TeeChart that we want to control.</param>
        /// <param name="_TSADongle">the info of the TSA dongle which we want to control.</param>
        /// <returns>True means that every parameter are set successfuly.</returns>
        private bool Control_ChannelPower(AxTeeChart.AxTChart _TeeChart, ref DongleParameter.TSADongleInfo _TSADongle)
        {
            if (ChannelPower.ChannelPowerFunction.ChannelPower.Enable)
            {
                // Channel power is only applied when the channel bandwidth is wider than the
                // signal bandwidth; otherwise it falls through to the error and the reset.
                if (ChannelPower.ChannelPowerFunction.ChannelPower.ChannelBandWidth > (ChannelPower.ChannelPowerFunction.ChannelPower.SignalBandWidth))
                {
                    if (Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                    {
                        // Start frequency is stored divided by 10, so it is scaled up here and
                        // divided again when written back.
                        ulong StartFrequency = Convert.ToUInt64(_TSADongle.TSA2012Para.StartFrequency) * 10;
                        ulong Offset = 0;
                        ulong Step = Convert.ToUInt64(_TSADongle.TSA2012Para.Step);
                        uint Points = _TSADongle.TSA2012Para.Points;
                        // Span covers Points minus 1 steps, e.g. 101 points at a 10000 step give a
                        // span of 1000000, and the center is start plus half of that.
                        ulong SpanFrequency = Step * (Points - 1);
                        ulong CenterFrequency = StartFrequency + SpanFrequency / 2;

                        // The new span is the channel bandwidth times the number of channels.
                        ulong newSpanFrequency = Convert.ToUInt64(ChannelPower.ChannelPowerFunction.ChannelPower.ChannelBandWidth * ChannelPower.ChannelPowerFunction.ChannelPower.ChannelNumber);

                        if (newSpanFrequency != SpanFrequency) // if span is equal, no need to do the following
                        {
                            SpanFrequency = newSpanFrequency;
                            ulong newCenterFrequency = CenterFrequency;

                            // Calculate_Frequency may round the center and span to what the band
                            // allows; the result is used only if both come back unchanged.
                            DongleParameter.TSA2012.Calculate_Frequency(ref StartFrequency, ref Offset, ref newCenterFrequency, ref SpanFrequency, ref Step, ref Points, DongleParameter.TSA2012.FrequencyBand);
                            
                            // If rounding moved either value, nothing is written and the function
                            // fails and resets channel power.
                            if (((newCenterFrequency == CenterFrequency) && (SpanFrequency == newSpanFrequency)))
                            {
                                _TSADongle.TSA2012Para.StartFrequency = Convert.ToUInt32(StartFrequency / 10);
                                _TSADongle.TSA2012Para.Step = Convert.ToUInt32(Step);
                                _TSADongle.TSA2012Para.Points = Points;

                                return true;
                            }
                        }
                        else
                            return true;
                    }
                    else if (Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                    {
                        ulong newSpanFrequency = Convert.ToUInt64(ChannelPower.ChannelPowerFunction.ChannelPower.ChannelBandWidth * ChannelPower.ChannelPowerFunction.ChannelPower.ChannelNumber);

                        if (newSpanFrequency != _TSADongle.VSA2017Para.SpanFrequency) // for equal case
                        {
                            ulong CenterFrequency = _TSADongle.VSA2017Para.CenterFrequency;
                            DongleParameter.VSA2017ParameterInfo OldParameter = _TSADongle.VSA2017Para.Clone();

                            _TSADongle.VSA2017Para.SpanFrequency = newSpanFrequency;

                            // The center is kept fixed while the span changes; if the
                            // recalculation moves either value, the parameters from before are
                            // put back and channel power is reset.
                            DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref _TSADongle, DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq);
                            if (CenterFrequency == _TSADongle.VSA2017Para.CenterFrequency && newSpanFrequency == _TSADongle.VSA2017Para.SpanFrequency)
                            {
                                return true;
                            }
                            _TSADongle.VSA2017Para = OldParameter;
                        }
                        else
                            return true;


                    }
                }

                Display_Message("Channel power parameter error happened!");
            }

            // fail reset channel power setting
            ChannelPower_Function_Initialize(_TeeChart);

            return false;
        }

        #endregion


        #region -- Record Function Part --

        /// <summary>
        /// This is the function to do the initializations of the record parameters.
        /// </summary>
        private void Record_Initialize()
        {
            bRecordSwitch = false;

            RecordPath = string.Empty;

            Close_Record_Thread();
        }

        /// <summary>
        /// This is the function to create a new directory for storing record file.
        /// </summary>
        private void Create_Record_Directory()
        {
            RecordPath =
                SystemFolder.FoldersOperation.RecordFolderPath +
                SystemFolder.FoldersOperation.Get_SubDirectory_Path(string.Empty, curTSADongle) +
                @"\" +
                Common.Function.Random_File_Name() +
                @"\";

            DirectoryInfo newDirectory = new DirectoryInfo(RecordPath);

            // create directory for storing files
            newDirectory.Create();
        }

        /// <summary>
        /// This is the function to get the files under the specific path and with specific extension string, 
        /// then put them into _FileList.
        /// </summary>
        /// <param name="_DirectoryPath">The directory path of the directory that contains the files which we need.</param>
        /// <param name="_ExtensionString">The string of the extension.</param>
        /// <param name="_FileList">The list which we would like to put into each file info.</param>
        private void Get_File_with_Same_Extension(string _DirectoryPath, string _ExtensionString, List<FileInfo> _FileList)
        {
            // analyze directory info
            DirectoryInfo Directory = new DirectoryInfo(_DirectoryPath);
            FileInfo[] Files = Directory.GetFiles();

            int TotalTeeFileCount = 0;

            // count how many tee file we need to play in directory
            for (int i = 0; i < Files.Length; i++)
            {
                // Extension includes the leading dot, so the caller passes something like ".tee".
                // Only names the loop below can match, a plain number from 1 up, are counted.
                int FileNumber;
                if (Files[i].Extension == _ExtensionString && int.TryParse(Path.GetFileNameWithoutExtension(Files[i].Name), out FileNumber) && FileNumber > 0 && (Convert.ToString(FileNumber) + ".tee") == Files[i].Name)
                    TotalTeeFileCount = TotalTeeFileCount + 1;
            }

            // sort it from 1 
            if (TotalTeeFileCount != 0)
            {
                int FileIndex = 1;
                int CurFileCount = 0;
                bool bFindFile = false;

                _FileList.Clear();

                // Files are taken in numeric order 1.tee, 2.tee and so on, skipping gaps, so
                // 10.tee comes after 9.tee and not after 1.tee.
                do
                {
                    bFindFile = false;
                    
                    for (int i = 0; i < Files.Length; i++)
                    {
                        if ((Convert.ToString(FileIndex) + ".tee") == Files[i].Name)
                        {
                            _FileList.Add(Files[i]);
                            bFindFile = true;
                            FileIndex++;
                            CurFileCount++;
                            break;
                        }
                    }

                    if (bFindFile == false)
                        FileIndex++;

                } while (CurFileCount != TotalTeeFileCount);
            }
        }

        /// <summary>
        /// This is the function to save the information of the chart as a file.
        /// </summary>
        private void Save_ChartInfo_to_File()
        {
            // Files are named by sequence starting at 1, the order the playback list reads them
            // back in.
            tchSpectralAnalysis.Export.asNative.SaveToFile(RecordPath + RecordSequence.ToString() + ".tee", true);
            RecordSequence++;
        }

        /// <summary>
        /// This is a wrapper function that returns the speed corresponding to the text in the combo box.
        /// </summary>
        /// <param name="_SpeedDescriptionText">The string of the text for speed in Combo box.</param>
        /// <returns>The speed value.</returns>
        private int Get_Speed_Value(string _SpeedDescriptionText)
        {
            // Drops the first character of the combo text and parses the rest, so the text must be
            // one prefix character followed by an integer.
            int Speed = Convert.ToInt32(_SpeedDescriptionText.Substring(1));

            return Speed;
        }

        /// <summary>
        /// This function is to load the .tee file and load data to the Chart.
        /// </summary>
        /// <param name="_FileIndex">The index of the file in the _FileList.</param>
        private void Load_TeeFile_to_Chart(int _FileIndex)
        {
            // wipe all title info
            tchSpectralAnalysis.Header.Text.Clear();

            // file must exist
            tchSpectralAnalysis.Import.LoadFromFile(PlayFileList[_FileIndex].FullName);

            // set panel font
            Set_TeeChart_Panel_Font(tchSpectralAnalysis, Convert.ToInt32(curFontSize));

            // set series font
            Set_Spectral_Analysis_TeeChart_Series_Font((int)curFontSize);

            // set left axis min max
            string refLevelText = Convert.ToString(tchSpectralAnalysis.SubHeader.Text[0]);
            // The reference level is read from the subheader text between the first axis title and
            // the next "[", and the left axis shows it down to 80 below.
            int refLevelStartIndex = refLevelText.IndexOf(Constant.SpectralAnalysisAxisTitle[0]) + Constant.SpectralAnalysisAxisTitle[0].Length;
            int refLevelLength = refLevelText.IndexOf("[", refLevelStartIndex) - refLevelStartIndex;
            double RefLev = Convert.ToDouble(refLevelText.Substring(refLevelStartIndex, refLevelLength).Trim());
            tchSpectralAnalysis.Axis.Left.SetMinMax(RefLev - 80, RefLev);

            // set series to specific active state
            for (int i = SpectralAnalysisNormalSeriesActiveFlag.GetLowerBound(0); i < SpectralAnalysisNormalSeriesActiveFlag.Length; i++)
            {
                tchSpectralAnalysis.Series(i).Active = SpectralAnalysisNormalSeriesActiveFlag[i];
            }

            // set marker from footer
            SpectrumAnalyzer.Marker.MarkFunction.Set_Marker_from_Information_String(
                SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer,
                Convert.ToString(tchSpectralAnalysis.SubFooter.Text[0]));

            // set info on the bottom panel
            Set_Bottom_Panel_from_Information_String(
                Convert.ToString(tchSpectralAnalysis.SubFooter.Text[1]));

            tchSpectralAnalysis.Visible = true;

            if (Convert.ToString(pnlSecondFunctionButtons.Tag) == CustomizeButtons.AllButtons.FunctionButtonsDescription[9])
            {
                Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));
            }


        }

        /// <summary>
        /// This is the function for automatically play
        /// </summary>
        private void AutoPlay()
        {
            Load_TeeFile_to_Chart(PlayFileIndex);

            int Direction = 1; // forward

            if (bBackward)
                Direction = -1; // backward


            // Moves one file forward or backward and stops at either end instead of wrapping.
            PlayFileIndex = Common.Function.Variable_Increament_without_Loop(PlayFileIndex, 0, PlayFileList.Count - 1, Direction);
        }

        /// <summary>
        /// This is the function to stop all the jobs for reply.
        /// </summary>
        private void Stop_for_Replay()
        {
            // Recording is stopped before playback so the chart loaded from a file is not saved
            // back as a new record.
            if (bRecordSwitch)
                btnSecondFunction[0].PerformClick();

            if (btnSystem[btnSystem.Length - 1].Enabled)
            {
                if (curTSADongle.TSA2012Para.Run == true)
                    btnSystem[btnSystem.Length - 1].PerformClick();
            }

            bPointsChanged = true;   
        }


        /// <summary>
        /// This is the function to start a record thread
        /// </summary>
        private void Start_Record_Thread()
        {
            bRecordWhileRunning = true;

            RecordSequence = 1;

            // A new thread is only created when none is running; the sequence always restarts at
            // 1.
            if (RecordThread == null || (RecordThread.IsAlive == false))
            {
                RecordThread = new Thread(new ThreadStart(Run_Record_Thread))
                {
                    IsBackground = true
                };

                RecordThread.Start();
            }
        }

        /// <summary>
        /// This is an event handler of the record thread.
        /// </summary>
        private void Run_Record_Thread()
        {
            // Polls the ready flag without waiting; saving runs on the UI thread because the chart
            // is a UI control.
            do
            {
                if (bRecordReady)
                {
                    // The flag is cleared after the save is queued, so a sweep that sets it again
                    // in between is skipped.
                    BeginInvoke(new RecInvoke(Save_ChartInfo_to_File));

                    bRecordReady = false;
                }

            } while (bRecordWhileRunning == true);
        }

        /// <summary>
        /// This is the function to close a record thread.
        /// </summary>
        private void Close_Record_Thread()
        {
            bRecordWhileRunning = false;

            if (RecordThread != null)
            {
                if (RecordThread.ThreadState != ThreadState.Aborted)
                {
                    // Abort is used because the polling loop only checks the stop flag once per
                    // pass; waiting keeps a later restart from finding it alive.
                    RecordThread.Abort();

                    // wait until the thread has ended
                    while (RecordThread.IsAlive)
                    {
                        Common.Function.Delay(1);
                    }
                }
            }
        }

        #endregion



        #region -- Save Function Part --

        /// <summary>
        /// This is the function to set the save completion option.
        /// </summary>
        /// <param name="_enable">Enable or disable all save options.</param>
        private void Set_SaveOption(bool _enable)
        {
            bAllOption = _enable;

            SaveOption.ParameterOption = _enable;

            SaveOption.MarksOption = _enable;

            SaveOption.DeltaMarksOption = _enable;

            SaveOption.LimitLineOption = _enable;
        }

        /// <summary>
        /// This function is to save the last setting files.
        /// </summary>
        private void Save_LastSetting_File()
        {
            if (bLastSetting)
            {
                // The last settings are saved only when a dongle is selected, judged by comparing
                // against an empty dongle info.
                if (!DeviceManagement.USBDongle.Is_USBDongle_Same(curTSADongle.USBDongleInfo, new USBDongleInfo()))
                {
                    PresetFiles.PresetFilesOption LastPreset = new PresetFiles.PresetFilesOption();

                    LastPreset.TSADongle = curTSADongle;
                    LastPreset.Marker = SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer;
                    LastPreset.DeltaMarker = SpectrumAnalyzer.Marker.MarkFunction.DeltaMarkerOfSpectrumAnalyzer;
                    LastPreset.LimitLine = LimitLine.LimitLineFunction.LimitLines;

                    string LastPresetFolderPath =
                        SystemFolder.FoldersOperation.SettingsFolderPath +
                        SystemFolder.FoldersOperation.PresetFolderPath +
                        SystemFolder.FoldersOperation.Get_SubDirectory_Path(string.Empty, curTSADongle) +
                        SystemFolder.FoldersOperation.PresetSubFolderPath[(int)SystemFolder.FoldersOperation.PresetSubFolder.LastPreset];

                    PresetFiles.SavePresetFiles.General.Save_Preset_Files(LastPreset, LastPresetFolderPath);
                }
            }
        }

        #endregion

        /// <summary>
        /// This function is to update the flags and series after a preset is loaded.
        /// </summary>
        private void Set_After_Preset()
        {
            bFastScan = DongleParameter.TSA2012.IsFastScan(curTSADongle.TSA2012Para.Points);

            // for demodulation flag
            if (curTSADongle.VSA2017Para.DemodulationMode != DongleParameter.VSA2017.DemodulationModeType.Off)
            {
                // go through all panels
                curTSADongle.VSA2017Para.CurrentChartIndexOfDemodulation = 0;
                // Demodulation display restarts from the first chart whenever a preset turns
                // demodulation on.
                Set_Demodulation_Series_Active_Flag(1);
                Set_Demodulation_Series_Active();
            }

            // for limitline flag
            if (!SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.Enable)
            {
                // With limit lines turned off, both limits are forced off so the series below are
                // hidden as well.
                SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable = false;

                SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable = false;
            }

            // Series 5 shows the upper limit line and series 6 the lower one.
            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable);

            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent, SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable);

            if (SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineUpperLimitEnable)
                SpectrumAnalyzer.LimitLine.LimitLineFunction.Redraw_LimitLine(
                    tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent),
                    SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines,
                    SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLineType.UpperLimit
                    );

            if (SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines.LimitLineLowerLimitEnable)
                SpectrumAnalyzer.LimitLine.LimitLineFunction.Redraw_LimitLine(
                    tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent),
                    SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLines,
                    SpectrumAnalyzer.LimitLine.LimitLineFunction.LimitLineType.LowerLimit
                    );
        }

        #region -- Adapter Function Part --

        /// <summary>
        /// This function is to create a file to save the name of serial port, if it does not exist.
        /// Then, the port name can be available for the next time we launch this application.
        /// </summary>
        private void Check_Globe_Setting_File()
        {
            // check whether this file exist
            string settingsFilePath = SystemFolder.FoldersOperation.AdapterFolderPath + @"\" + AdapterSettingsFileName;

            int Count = 0;

            bool bOK = true;

            // The file is valid only when its first line is non-empty and it holds nothing more; a
            // missing, empty or longer file is rewritten.
            if (File.Exists(settingsFilePath))
            {
                StreamReader sr = new StreamReader(settingsFilePath);

                string Content = string.Empty;
                
                do
                {
                    Content = sr.ReadLine();

                    if (Content != null)
                    {
                        if (Content.Equals("") == false)
                        {
                            if (Count != 0)
                                bOK = false;
                        }
                        else
                            bOK = false;
                    }
                    else
                        bOK = false;

                    Count++;

                } while (sr.EndOfStream == false && bOK == true);

                sr.Close();
            }
            else
                bOK = false;

            // if error happens, rewrite it
            if (!bOK)
            {
                Write_Default_Globe_Setting_File();
            }
        }

        /// <summary>
        /// This function is to write default global file.
        /// </summary>
        private void Write_Default_Globe_Setting_File()
        {
            // check whether this file exist
            string settingsFilePath = SystemFolder.FoldersOperation.AdapterFolderPath + @"\" + AdapterSettingsFileName;

            // write the files
            StreamWriter sw = new StreamWriter(settingsFilePath);

            // A new SerialPort is only used for its default port name, which becomes the default
            // setting.
            SerialPort defaultPort = new SerialPort();

            sw.WriteLine(defaultPort.PortName);

            sw.Close();
        }

        /// <summary>
        /// This is the function to initialize the serial port.
        /// Details are depended on the hardware 
        /// </summary>
        /// <param name="_SerialPortName">The name string of the serial port.</param>
        private void SerialPort_Initialize(string _SerialPortName)
        {
            serialPort = new SerialPort(_SerialPortName);

            // Fixed at 115200 baud, 8 data bits, no parity, one stop bit and no handshake to match
            // the adapter.
            serialPort.BaudRate = 115200;

            serialPort.Parity = Parity.None;

            serialPort.DataBits = 8;

            serialPort.StopBits = StopBits.One;

            serialPort.Handshake = Handshake.None;

            // Raises the event for every single byte, so the packet capture sees each one as it
            // comes in.
            try
            {
                serialPort.ReceivedBytesThreshold = 1;
            }
            catch (NotImplementedException)
            {
                // A runtime without this setting keeps its default, which is also one byte.
            }

            serialPort.ReadTimeout = 1000;

            serialPort.WriteTimeout = 1000;
            // important
            serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
        }

        /// <summary>
        /// This is the function to control the serial port.
        /// </summary>
        /// <param name="_bEnable">To open or close the serial port.</param>
        private void Control_SerialPort(bool _bEnable)
        {
            // error handler system with try.catch
            try
            {
                if (_bEnable)
                {
                    if (!serialPort.IsOpen)
                        serialPort.Open();
                }
                else
                {
                    if (serialPort.IsOpen)
                        serialPort.Close();
                }
            }
            catch (Exception e)
            {
                // Open and close errors are shown as messages rather than thrown, so callers get
                // no result back.
                Display_Message(e.Message);
            }
        }

        /// <summary>
        /// This function is to get this serial port name index in the serialport Name array.
        /// </summary>
        /// <param name="_SerialPortName">The serial port name string.</param>
        /// <returns>The index of the serial port name in the array.</returns>
        private int Get_this_SerialPort_Name_Index(string _SerialPortName)
        {
            // error handler
            // normally can find
            int notFoundIndex = -1;

            // check serial port
            string[] PortNames = SerialPort.GetPortNames();

            if (!((PortNames == null) || (PortNames.Length == 0)))
            {
                for (int i = PortNames.GetLowerBound(0); i < PortNames.GetLength(0); i++)
                {
                    if (_SerialPortName == PortNames[i])
                    {
                        return i;
                    }
                }
            }

            return notFoundIndex;
        }

        /// <summary>
        /// This function is to change the serial port we are connecting.
        /// </summary>
        /// <param name="_SerialPortName">The name of the serial port that we are going to connect.</param>
        /// <param name="_bEnable">Enable or disable .</param>
        private void Change_SerialPort(string _SerialPortName, bool _bEnable)
        {
            // for close, also when the old port is no longer listed
            Control_SerialPort(false);

            // for new
            if (Get_this_SerialPort_Name_Index(_SerialPortName) != -1)
            {
                // A new port object replaces the old one, and its handler is attached again.
                SerialPort_Initialize(_SerialPortName);

                // then connect or not
                if (_bEnable)
                    Control_SerialPort(true);
            }
        }

        /// <summary>
        /// This fucntion is to reset the TSA dongle and close threads,
        /// and then find it again.
        /// </summary>
        private void Reset_TSADongle()
        {
            // The capture thread is closed before the search so the old dongle is not read while
            // the list is rebuilt.
            Close_Dongle_Capture_Thread();

            btnSystem[(int)CustomizeButtons.AllButtons.SystemButtons.Search].PerformClick();
        }

        /// <summary>
        /// This function is to check whether the serial port is open or not.
        /// This function is used before sending the first packet.
        /// </summary>
        /// <param name="_serialPort">The serialport that we would like to know.</param>
        /// <returns>True if the serial port is open.</returns>
        private bool Is_SerialPort_Open(SerialPort _serialPort)
        {
            // check is open or not
            if (_serialPort.IsOpen)
                return true;
            else
            {
                // if it is not opened, send message
                Display_Message(Constant.MessageText[5]);
                return false;
            }
        }

        /// <summary>
        /// This function is to read the global settings file and get the name of the serial port for adapter.
        /// </summary>
        /// <returns>The name of the serial port for adapter.</returns>
        private string Get_SerialPort_Name_From_File()
        {
            // make sure the setting file exists
            Check_Globe_Setting_File();

            // read the serial port name from the setting file
            StreamReader sr = new StreamReader(SystemFolder.FoldersOperation.AdapterFolderPath + @"\" + AdapterSettingsFileName);

            string Line = sr.ReadLine();

            sr.Close();

            return Line;
        }

        /// <summary>
        /// This fucntion is to write the name of serial port for adapter to the Settings file.
        /// </summary>
        /// <param name="_SerialPortName">The name of the serial port for adapter.</param>
        private void Write_SerialPort_Name_to_File(string _SerialPortName)
        {
            // check whether this file exist
            string settingsFilePath = SystemFolder.FoldersOperation.AdapterFolderPath + @"\" + AdapterSettingsFileName;

            // write to File
            StreamWriter sw = new StreamWriter(settingsFilePath);

            sw.WriteLine(_SerialPortName);

            sw.Close();
        }


        /// <summary>
        /// This function is to send the packet through UART.
        /// </summary>
        /// <param name="_OutputBuffer">The buffer which we would like to send.</param>
        private void Send_Packet_from_UART(List<byte> _OutputBuffer)
        {
            // When the port is closed the packet is dropped without any message, but the ack timer
            // keeps running.
            if (serialPort.IsOpen)
            {
                byte[] txbuff = new byte[_OutputBuffer.Count];

                for (int i = txbuff.GetLowerBound(0); i < txbuff.Length; i++)
                {
                    txbuff[i] = _OutputBuffer[i];
                }

                serialPort.Write(txbuff, 0, txbuff.Length);
            }
        }

        /// <summary>
        /// This function is an event handler for the serialport.
        /// This function is to handle with the message received from the serial port. 
        /// When the message received from the port is more than one byte or equal to one byte, 
        /// handshake will occurred.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The value that related to event.</param>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // data received handler
            // catch error here
            try
            {
                // Reads every byte already buffered, so one event may complete several packets;
                // each completed packet is cleared before the next starts.
                do
                {
                    // Runs before each byte so a gap of more than 500 ms throws away a partial
                    // packet instead of joining it to new bytes.
                    Check_Overtime(UartRxBuffer, ref PreviousRxTime);
   
                    byte receivedByte = Convert.ToByte(serialPort.ReadByte());

                    // uart adapter do the capture job for TSA
                    // get the full packet
                    if (TSA2012Adapter.Capture_Receive_Packet(UartRxBuffer, receivedByte))
                    {
                        int invokeCode = 0;

                        object otherParameter = null;

                        string messageText = Analyze_Packet(UartRxBuffer, UartTxBuffer, CommandString, ref invokeCode, ref otherParameter);

                        // Analysis runs on the serial thread, but form updates go to the UI thread
                        // through BeginInvoke.
                        this.BeginInvoke(new UpdateFormInvoke(Update_Form), messageText, invokeCode, otherParameter);

                        UartRxBuffer.Clear();
                    }

                } while (serialPort.BytesToRead != 0);
            }
            catch (Exception error)
            {
                Console.Write(error.Message);
            }
        }

        /// <summary>
        /// This function is to send the packet that according to the parameter.
        /// </summary>
        /// <param name="_TxBuffer">The buffer that holds the packet to send.</param>
        /// <param name="_CommandID">The command of the packet.</param>
        /// <param name="_Object">The parameters of the command.</param>
        private void Send_Uart_Packet_Command(List<byte> _TxBuffer, TSA2012Adapter.CommandID _CommandID, object[] _Object)
        {
            // make timer on
            Control_Overtime_Timer(true);

            TSA2012Adapter.Make_Command_Packet(_TxBuffer, _CommandID, _Object);

            // send the packet
            Send_Packet_from_UART(_TxBuffer);
        }

        /// <summary>
        /// Turn on the timer to start counting.
        /// This Operation can avoid having spike if we stop the timer before ack comes.
        /// Do the count both for tx and rx.
        /// </summary>
        /// <param name="_bEnable">Determine turn on the timer or not.</param>
        private void Control_Overtime_Timer(bool _bEnable)
        {
            // Starting or stopping always resets the resend count so each new command gets a full
            // three tries.
            resendCount = 0;

            tmrAckOvertime.Stop();

            if (_bEnable)
                tmrAckOvertime.Start();
        }


        /// <summary>
        /// Send error message after over time value. 
        /// Set the wait of ack signal.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrAckOvertime_Elapsed(object sender, System.EventArgs e)
        {
            // mean resend only
            string messageText = string.Empty;

            resendCount++;

            // After three timer ticks without an ack the resend stops and the failure message is
            // shown; before that the last packet is sent again.
            if (resendCount >= 3)
            {
                //turn off the timer
                Control_Overtime_Timer(false);

                // error message
                messageText = Constant.MessageText[3];
            }
            else
            {
                // message
                messageText = Constant.MessageText[4];

                // Resends whatever is in the shared TX buffer, so it must still hold the last
                // command sent.
                Send_Packet_from_UART(UartTxBuffer);
            }

            // The timer may fire off the UI thread, so the message goes through BeginInvoke.
            this.BeginInvoke(new DisplayMessagePanelInvoke(Display_Message), messageText);
        }

        /// <summary>
        /// This function is to clear the whole buffer if the time interval
        /// to the last byte is over the threshold in order to avoid 
        /// the error that broken byte exist in the buffer.
        /// And then anotherborken byte added, this will cause some error orrurs in this buffer.
        /// </summary>
        /// <param name="_Buffer">The buffer which we do the comparison.</param>
        private void Check_Overtime(List<byte> _Buffer, ref DateTime _PreviousRxTime)
        {
            // double comparison here
            if ((DateTime.Now - _PreviousRxTime).TotalMilliseconds > 500)
            {
                // The limit is 500 ms between bytes; the time is updated on every call, even when
                // nothing is cleared.
                _Buffer.Clear();
            }

            _PreviousRxTime = DateTime.Now;
        }


        private void Write_to_TSADongle(List<byte> _RxBuffer)
        {
            // The serial number is the 10 ASCII bytes that follow the 5-byte header; a shorter
            // packet throws here.
            byte[] serialNumberBytes = new byte[10];

            for (int i = serialNumberBytes.GetLowerBound(0); i < serialNumberBytes.GetLength(0); i++)
            {
                serialNumberBytes[i] = _RxBuffer[5 + i];
            }

            String serialNumber = System.Text.Encoding.ASCII.GetString(serialNumberBytes);

            Write_to_TSADongle(serialNumber);
        }

        /// <summary>
        /// This function is to write the TSA dongle info into the TSADongle.
        /// </summary>
        /// <param name="_serialNumber">The serial number of the TSA dongle.</param>
        private void Write_to_TSADongle(string _serialNumber)
        {
            // The list is rebuilt with at most one entry, and only when the serial number maps to
            // the first product name; otherwise it stays empty.
            TSADongle.Clear();
            DongleParameter.TSADongleInfo newTSAInfo = new DongleParameter.TSADongleInfo();

            if (Model.Return_Product_Name(_serialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
            {
                DongleParameter.TSA2012.Set_Default_Value(
                    ref newTSAInfo,
                    new USBDongleInfo(IntPtr.Zero, _serialNumber, DeviceManagement.USBDongle.VendorID[0], DeviceManagement.USBDongle.ProductID[0]));

                TSADongle.Add(newTSAInfo);
            }
        }

        /// <summary>
        /// This function is used to determine the _RxBuffer content.
        /// Ack signal, So nothing to do,  just make the timer off.
        /// Write TSA Dongle info.
        /// 
        /// Data, analyze data here. put data into chart. 
        /// Considering the half-duplex.
        /// </summary>
        /// <param name="_RxBuffer">The received packet.</param>
        /// <param name="_TxBuffer">The last sent packet.</param>
        /// <param name="_CommandString">The string of the current command.</param>
        /// <param name="_InvokeCode">The code that tells which part of the form to update.</param>
        /// <param name="_otherParameter">The parameter for specific usage.</param>
        /// <returns>The message text to display.</returns>
        private string Analyze_Packet(List<byte> _RxBuffer, List<byte> _TxBuffer, string _CommandString, ref int _InvokeCode, ref object _otherParameter)
        {
            string messageText = string.Empty;

            // A Nack is handled the same way for every command: the resend timer stops and the
            // error code in byte 2 becomes the message.
            if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.Nack)) // error handler
            {
                Control_Overtime_Timer(false);

                messageText = Return_TSA2012_Error_Text((TSA2012.ErrorType)_RxBuffer[2]);
            }
            else
            {
                // The current command string decides how an Ack or data packet is read, since the
                // same reply IDs come back for several commands.
                if (_CommandString == TSA2012Adapter.CommandString[0]) // sweep
                {
                    if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.Ack) && _RxBuffer[2] == Convert.ToByte(TSA2012.ErrorType.Everything_OK))
                    {
                        Control_Overtime_Timer(false);

                        messageText = Return_TSA2012_Error_Text((TSA2012.ErrorType)_RxBuffer[2]);

                        // Invoke codes: 1 refreshes the serial number list, 2 relaunches the
                        // dongle, 3 refreshes the sweep with the start point.
                        _InvokeCode = 2;
                    }
                    else if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.Data))
                    {
                        // data packet
                        int CurPoints = _RxBuffer[2] * 61;

                        // The 16-bit little-endian length in bytes 3 and 4 counts payload bytes;
                        // each amplitude is a 4-byte float, so e.g. a length of 244 gives 61
                        // amplitudes.
                        int CurAmpNumber = (_RxBuffer[3] + _RxBuffer[4] * 256) / 4;

                        // because the ugly packet format
                        double[] Amp = new double[61];

                        // analyze data here. put data into chart. Considering the half-duplex.
                        for (int AmpIndex = 0; AmpIndex < CurAmpNumber; AmpIndex++)
                        {
                            byte[] ampBuffer = new byte[4];

                            for (int i = ampBuffer.GetLowerBound(0); i < ampBuffer.GetLength(0); i++)
                                ampBuffer[i] = _RxBuffer[5 + i + AmpIndex * 4];

                            Amp[AmpIndex] = BitConverter.ToSingle(ampBuffer, 0);
                        }

                        TSA_Processing(CurPoints, CurAmpNumber, Amp);

                        // The start point of this block is passed on to the UI thread so the form
                        // refresh knows where the block belongs.
                        _otherParameter = CurPoints; // for lock points

                        _InvokeCode = 3;
                    }
                }
                else if (_CommandString == TSA2012Adapter.CommandString[1]) // stop
                {
                    if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.Ack) && _RxBuffer[2] == Convert.ToByte(TSA2012.ErrorType.Everything_OK))
                    {
                        Control_Overtime_Timer(false);

                        messageText = Return_TSA2012_Error_Text((TSA2012.ErrorType)_RxBuffer[2]);
                    }
                }
                else if (_CommandString == TSA2012Adapter.CommandString[2]) // read back
                {
                    if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.Ack) && _RxBuffer[2] == Convert.ToByte(TSA2012.ErrorType.Everything_OK))
                    {
                        Control_Overtime_Timer(false);

                        messageText = Return_TSA2012_Error_Text((TSA2012.ErrorType)_RxBuffer[2]);
                    }
                    else if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.CalibrationData) &&
                        _RxBuffer[2] == Convert.ToByte(TSA2012Adapter.ReceiveCalibrationDataCommandSubID.SerialNumber))
                    {
                        Write_to_TSADongle(_RxBuffer);

                        _InvokeCode = 1;
                    }
                }
                else if (_CommandString == TSA2012Adapter.CommandString[3]) // for calibration check
                {
                    // for ack signal
                    if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.Ack) && _RxBuffer[2] == Convert.ToByte(TSA2012.ErrorType.Everything_OK))
                    {
                        // On an ack during upload, the sub ID last sent decides the next step:
                        // keep sending, switch to read-back, or start the comparison.
                        if (_TxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.SendCalibrationData))
                        {
                            // SaveFile is the last upload sub ID; once it is acked the adapter is
                            // asked to send the data back for checking.
                            if (_TxBuffer[2] == Convert.ToByte(TSA2012Adapter.SendCalibrationDataCommandSubID.SaveFile))
                            {
                                Send_Uart_Packet_Command(_TxBuffer, TSA2012Adapter.CommandID.ReceiveCalibrationData, null);
                            }
                            else
                            {
                                // Sends the next block by incrementing the sub ID; the progress
                                // text uses the sub ID just sent over SaveFile.
                                Send_Uart_Packet_Command(_TxBuffer, TSA2012Adapter.CommandID.SendCalibrationData, new object[] { (byte)(_TxBuffer[2] + 1), CalibrationFile.TSA2012.CalibrationData });

                                messageText = (Convert.ToDouble(_TxBuffer[2]) / Convert.ToDouble(TSA2012Adapter.SendCalibrationDataCommandSubID.SaveFile) * 100).ToString("0.#") + "% data have been sent!";
                            }
                        }
                        else if (_TxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.ReceiveCalibrationData))
                        {
                            Control_Overtime_Timer(false);

                            messageText = "Start to check out!";
                        }
                    }
                    else if (_RxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.CalibrationData)
                        && _TxBuffer[1] == Convert.ToByte(TSA2012Adapter.CommandID.ReceiveCalibrationData))
                    {
                        // Replies for a sub ID other than the one last requested are ignored
                        // without a message.
                        if (_RxBuffer[2] == _TxBuffer[2])
                        {
                            if (TSA2012Adapter.Compare_Calibration_Data(_RxBuffer, CalibrationFile.TSA2012.CalibrationData))
                            {
                                // Progress counts sub IDs from zero up to FrequencyOffset, so the
                                // ratio uses index plus one over the count; the last sub ID gives
                                // 100%.
                                messageText = messageText + (Convert.ToDouble(_RxBuffer[2] + 1) / (Convert.ToDouble(TSA2012Adapter.ReceiveCalibrationDataCommandSubID.FrequencyOffset) + 1) * 100).ToString("0.#") + "% data have been check out successfully!";

                                // Advances the sub ID kept in the last sent packet so the next
                                // matching reply is compared against the next block.
                                _TxBuffer[2] = (byte)(_TxBuffer[2] + 1);

                                // FrequencyOffset is the last block checked; only after it matches
                                // is the dongle list rebuilt from the uploaded calibration data.
                                if (_RxBuffer[2] == Convert.ToByte(TSA2012Adapter.ReceiveCalibrationDataCommandSubID.FrequencyOffset))
                                {
                                    Write_to_TSADongle(CalibrationFile.TSA2012.Get_Serial_Number_from_Calibration_Data(CalibrationFile.TSA2012.CalibrationData));
                                    _InvokeCode = 1;
                                }
                            }
                            else
                            {
                                messageText = "Error happened in " + (Convert.ToDouble(_RxBuffer[2]) / (Convert.ToDouble(TSA2012Adapter.ReceiveCalibrationDataCommandSubID.FrequencyOffset) + 1) * 100).ToString("0.#") + "% !";
                            }
                        }
                    }
                }
            }

            return messageText;
        }



        /// <summary>
        /// This is the function to analyze the InvokeCode to make sure want to update what kind of the Panel.
        /// </summary>
        /// <param name="_ResultString">The string that we would like to display in message panel of form.</param>
        /// <param name="_InvokeCode">The invokecode to determine the control that we would like to update.</param>
        /// <param name="_otherParameter">The parameter that related to different invokecode.</param>
        private void Update_Form(string _ResultString, int _InvokeCode, object _otherParameter)
        {
            if (_ResultString != string.Empty)
                Display_Message(_ResultString);

            if (_InvokeCode == 1)
            {
                Refresh_TSA_SerialNumber_ComboBox(TSADongle);
            }
            else if (_InvokeCode == 2)
            {
                Dongle_Launch_Initialize(curTSADongle);

                Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));
            }
            else if (_InvokeCode == 3)
            {
                TSA2012_Refresh_Form(Convert.ToInt32(_otherParameter));
            }
        }
        #endregion
    }
}
