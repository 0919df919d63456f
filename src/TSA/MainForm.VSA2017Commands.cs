/*
 * Drives a VSA2017-series dongle over its device handle and keeps the demodulation charts in step
 * with it. Commands are built by Protocol.VSA2017VirtualCOM into a byte buffer and written with
 * WriteFile, and Analyse_Ack_Packet reads and checks the 12-byte acknowledgement. The calibration
 * upload stops the dongle, closes the receive thread, loads the file into the shared txBuffer,
 * sends it, reports the ack and then resends the regular command set. The rest maps a bit mask
 * onto chart visibility, exports IQ samples as text, and moves the demodulation marker on mouse
 * clicks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using DongleParameter;
using Common;

namespace TSA
{
    public partial class MainForm : Form
    {
        private void Stop_TSA2015_Dongle(TSADongleInfo _TSADongle)
        {
            byte[] _txBuffer = new byte[100];
            // The packet is built in a local 100-byte buffer rather than the shared txBuffer
            // field, and only the first _txBufferSize bytes are written.
            ushort _txBufferSize = Protocol.VSA2017VirtualCOM.Make_Command_Packet(_TSADongle, Convert.ToByte(Protocol.VSA2017VirtualCOM.CommandID.ConfigDongle), 32767, ref _txBuffer);

            // Only bit 7 of byte 25 is cleared and the other bits stay as built, so 0xC3 becomes
            // 0x43 and 0x43 is unchanged; the send result is not checked.
            _txBuffer[25] = Convert.ToByte(_txBuffer[25] & 127);

            Send_TSA2015_Command_Packet(_TSADongle.USBDongleInfo.DeviceHandle, _txBuffer, _txBufferSize);
            return;
        }

        private int Send_TSA2015_Command_Packet(IntPtr _handle, byte[] _txBuffer, ushort _txBufferSize)
        {
            Win32.OVERLAPPED _oLap = new Win32.OVERLAPPED();
            GCHandle _txBufferHandle = GCHandle.Alloc(_txBuffer, GCHandleType.Pinned);
            IntPtr _txBufferPointer = _txBufferHandle.AddrOfPinnedObject();
            int _dwProduced = 0;
            Win32.Kernel.PurgeComm(_handle, 15);
            // The handle is opened without overlapped I/O, so the buffer is done with when
            // WriteFile returns and its pin is released then.
            int _result = Win32.Kernel.WriteFile(_handle, _txBufferPointer, _txBufferSize, ref _dwProduced, ref _oLap);
            _txBufferHandle.Free();
            // Returns WriteFile's result, which is nonzero on success; the calibration upload
            // waits for an ack only when it is nonzero.
            return _result;
        }

        /// <summary>
        /// Reads one 12-byte reply. It must start with DLE and end with DLE, ETX at bytes 10 and
        /// 11. Byte 1 must echo the command ID with bit 7 set, and bytes 4 and 5 must be zero.
        /// Otherwise, or when the reply does not come whole, the result is 65535.
        /// </summary>
        private UInt16 Analyse_Ack_Packet(IntPtr _handle, byte _ID, byte[] _rxBuffer)
        {
            Win32.OVERLAPPED _oLap = new Win32.OVERLAPPED();
            GCHandle _rxBufferHandle = GCHandle.Alloc(_rxBuffer, GCHandleType.Pinned);
            IntPtr _rxBufferPointer = _rxBufferHandle.AddrOfPinnedObject();
            int _dwProduced = 0;
            // _received is both the running count and the offset into the pinned buffer where the
            // next read lands, so after reads of 5 and 7 bytes the loop stops at 12.
            int _received = 0;
            // Each read appends to the bytes already received until 12 have come. A failed read,
            // or one that times out with no byte, ends the wait.
            while (_received != 12)
            {
                if (Win32.Kernel.ReadFile(_handle, _rxBufferPointer + _received, 12 - _received, ref _dwProduced, ref _oLap) == 0 || _dwProduced == 0)
                    break;
                _received += _dwProduced;
            }
            // The pin is released only after the loop, since ReadFile writes through the raw
            // pointer rather than the managed array.
            _rxBufferHandle.Free();

            if (_received == 12
                && _rxBuffer[0] == Convert.ToByte(Protocol.VSA2017VirtualCOM.RegularByte.DLE)
                && _rxBuffer[10] == Convert.ToByte(Protocol.VSA2017VirtualCOM.RegularByte.DLE)
                && _rxBuffer[11] == Convert.ToByte(Protocol.VSA2017VirtualCOM.RegularByte.ETX))
            {
                if (rxBuffer[1] == Convert.ToByte(_ID | 128)
                    && rxBuffer[4] == 0
                    && rxBuffer[5] == 0)
                {
                    // The value is the little-endian word in bytes 2 and 3 with bit 15 masked off,
                    // so bytes 0x05, 0x80 give 5; its maximum of 32767 keeps it distinct from
                    // 65535.
                    return Convert.ToUInt16((rxBuffer[2] + rxBuffer[3] * 256) & 32767);
                }
            }

            return 65535;
        }
        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

        private int Send_Calibration_File_Command_Packet(TSADongleInfo _TSADongle)
        {
            // Relies on the shared txBuffer having just been filled by Read_Calibration_File, and
            // returns the WriteFile result of sending it.
            ushort _txBufferSize = Protocol.VSA2017VirtualCOM.Make_Command_Packet(_TSADongle, Convert.ToByte(Protocol.VSA2017VirtualCOM.CommandID.SendCalibrationTable), 32768, ref txBuffer);

            return Send_TSA2015_Command_Packet(_TSADongle.USBDongleInfo.DeviceHandle, txBuffer, _txBufferSize);
        }

        private void Send_TSA2015_Calibration_File_Process(TSADongleInfo _TSADongle, string _FilePath)
        {
            //[Stop] ->[Upload cal file]-> [Send Command]

            Stop_TSA2015_Dongle(_TSADongle);
            
            Function.Delay(10);

            // The receive thread is closed before Analyse_Ack_Packet reads the handle directly, so
            // the steps run in order: stop, close, purge, load, send, read ack.
            Close_TSA2015_Receive_Data_Thread(255);

            Win32.Kernel.PurgeComm(_TSADongle.USBDongleInfo.DeviceHandle, 15);
            
            // If the file cannot be read, only an error message is shown and neither the table nor
            // the regular commands are sent.
            if (CalibrationFile.VSA2017.Read_Calibration_File(_FilePath, ref txBuffer))
            {
                if (Send_Calibration_File_Command_Packet(_TSADongle) != 0)
                {
                    // The ack is read only when the write succeeded; a failed write shows no
                    // message but still reaches the delay and the resend below.
                    UInt16 _result = Analyse_Ack_Packet(_TSADongle.USBDongleInfo.DeviceHandle, Convert.ToByte(Protocol.VSA2017VirtualCOM.CommandID.SendCalibrationTable), rxBuffer);

                    // Zero means the dongle accepted the table; any other code, including 65535
                    // for a missing or malformed reply, is shown through
                    // Return_TSA2015_Error_Text.
                    if (_result != 0)
                    {
                        Display_Message(Return_TSA2015_Error_Text(_result));
                    }
                    else
                    {
                        Display_Message("Cal File has been uploaded!");
                    }
                }

                Function.Delay(1000);

                // The regular command set is resent whenever the file was read, whether or not the
                // upload was acknowledged.
                Send_Command_Process(_TSADongle);
            }
            else
            {
                Display_Message("file error happened!!!");
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        private void Set_Demodulation_Series_Active_Flag(UInt16 _mode)
        {
            // Bit i of _mode drives flag i, so _mode 21 (binary 10101) turns on flags 0, 2 and 4
            // and turns off 1 and 3.
            for (int i = DemodulationSeriesActiveFlag.GetLowerBound(0); i < DemodulationSeriesActiveFlag.GetLength(0); i++)
            {
                if (((_mode >> i) & 1) != 0)
                {
                    DemodulationSeriesActiveFlag[i] = true;
                }
                else
                {
                    DemodulationSeriesActiveFlag[i] = false;
                }
            }
        }

        /// <summary>
        /// Flag 0 controls the IQ raw chart, flag 1 the analog demodulation chart for AM, PM and FM
        /// or the IQ phase-shift chart for BPSK, QPSK, 8PSK, GMSK and MSK, flag 2 EVM, flag 3 eye
        /// and flag 4 constellation, so the flag array needs at least five entries.
        /// </summary>
        private void Set_Demodulation_Series_Active()
        {
            for (int i = 0; i < tchIQRawData.SeriesCount; i++)
            {
                tchIQRawData.Series(i).Active = DemodulationSeriesActiveFlag[0];
            }

            // For any other demodulation mode neither flag-1 chart is changed, and each keeps its
            // previous visibility.
            if ((curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM))
                || (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.PM))
                || (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.FM)))
            {
                for (int i = 0; i < tchAnalogDemodulationData.SeriesCount; i++)
                {
                    tchAnalogDemodulationData.Series(i).Active = DemodulationSeriesActiveFlag[1];
                }
            }
            else if ((curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.BPSK))
                || (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.QPSK))
                || (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode._8PSK))
                || (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.GMSK))
                || (curTSADongle.VSA2017Para.DemodulationMode == Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.MSK)))
            {
                for (int i = 0; i < tchIQPhaseShift.SeriesCount; i++)
                {
                    tchIQPhaseShift.Series(i).Active = DemodulationSeriesActiveFlag[1];
                }
            }

            for (int i = 0; i < tchEVM.SeriesCount; i++)
            {
                tchEVM.Series(i).Active = DemodulationSeriesActiveFlag[2];
            }

            for (int i = 0; i < tchEye.SeriesCount; i++)
            {
                tchEye.Series(i).Active = DemodulationSeriesActiveFlag[3];
            }

            for (int i = 0; i < tchConstellation.SeriesCount; i++)
            {
                tchConstellation.Series(i).Active = DemodulationSeriesActiveFlag[4];
            }
        }

        /// <summary>
        /// Writes the first 1024 IQ samples, one "i,q" line each, replacing any existing file at
        /// the path; iPoint and qPoint must hold at least 1024 values.
        /// </summary>
        private void Write_IQ_Raw_Data_to_File(string _FilePath)
        {
            StreamWriter _streamWriter;

            _streamWriter = new StreamWriter(_FilePath);

            for (int i = 0; i < 1024; i++)
            {
                _streamWriter.WriteLine(iPoint[i] + "," + qPoint[i]);
            }

            _streamWriter.Close();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        private void tchEVM_OnGetSeriesMark(object sender, AxTeeChart.ITChartEvents_OnGetSeriesMarkEvent e)
        {
            e.markText = SpectrumAnalyzer.Marker.MarkFunction.Return_Marker_Name(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram, e.valueIndex);
        }

        private void tchEVM_OnMouseDown(object sender, AxTeeChart.ITChartEvents_OnMouseDownEvent e)
        {
            // The marker starts on the last point and moves to the first point whose screen X lies
            // right of the click: with points at 10, 20 and 30, a click at 25 picks index 2, a
            // click at 5 picks index 0, and a click at 35 stays on index 2. An empty series leaves
            // index -1.
            SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex = ((AxTeeChart.AxTChart)sender).Series(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.SeriesIndex).Count - 1;

            for (int i = 0; i < ((AxTeeChart.AxTChart)sender).Series(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.SeriesIndex).Count; i++)
            {
                if (e.x < ((AxTeeChart.AxTChart)sender).Series(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.SeriesIndex).CalcXPos(i))
                {
                    SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex = i;
                    break;
                }
            }

            Update_EVM_TeeChart_Display_Area();
        }

        private void tchConstellation_OnGetSeriesMark(object sender, AxTeeChart.ITChartEvents_OnGetSeriesMarkEvent e)
        {
            e.markText = SpectrumAnalyzer.Marker.MarkFunction.Return_Marker_Name(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram, e.valueIndex);
        }

        private void tchConstellation_OnMouseDown(object sender, AxTeeChart.ITChartEvents_OnMouseDownEvent e)
        {
        }
        
        private void Update_EVM_TeeChart_Display_Area()
        {
            tchEVM.Series(2).asShape.Text.Clear();
            tchEVM.Series(2).asShape.Text.Add("X: " + SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex);
            // Y is series 0 over series 1 at the marker index as a percentage with up to two
            // decimals, so 0.5 and 2 give 25%.
            tchEVM.Series(2).asShape.Text.Add("Y: " + ((tchEVM.Series(0).get_PointValue(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex) / tchEVM.Series(1).get_PointValue(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex)) * 100).ToString("0.##") + "%");

            // The readout box is sized from the two axis increments, so it scales with the current
            // axis spacing.
            Size _AreaSize = new Size(Convert.ToInt32(tchEVM.Axis.Bottom.Increment), Convert.ToInt32(tchEVM.Axis.Left.Increment));
            Locate_Demod_DisplayArea(tchEVM, _AreaSize, 2);
        }

        private void Update_Constellation_TeeChart_Display_Area()
        {
            tchConstellation.Series(2).asShape.Text.Clear();
            tchConstellation.Series(2).asShape.Text.Add("X: " + SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex);
            // Unlike the EVM readout, Y here is the raw series 0 value with no ratio.
            tchConstellation.Series(2).asShape.Text.Add("Y: " + tchConstellation.Series(0).get_PointValue(SpectrumAnalyzer.Marker.MarkFunction.MarkerOfDemodulationDiagram.ValueIndex).ToString("0.##"));

            Size _AreaSize = new Size(Convert.ToInt32(tchConstellation.Axis.Bottom.Increment), Convert.ToInt32(tchConstellation.Axis.Left.Increment));
            Locate_Demod_DisplayArea(tchConstellation, _AreaSize, 2);
        }
    }
}
