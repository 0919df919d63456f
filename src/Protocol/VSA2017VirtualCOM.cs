using System;
using System.IO;
using DongleParameter;

namespace Protocol
{
    /// <summary>
    /// Packets of the VSA2017 on its virtual COM port.
    /// Command packet (to the dongle):
    ///   [0] DLE, [1] CommandID, [2..3] sub ID, [4..5] payload length N, [6..5+N] payload,
    ///   [6+N..9+N] checksum = sum of bytes 1 to 5+N, [10+N] DLE, [11+N] ETX.
    /// Ack (from the dongle), the same frame with no payload, 12 bytes:
    ///   [0] DLE, [1] CommandID | 0x80, [2..3] ErrorType code, [4..5] 0, [6..9] checksum,
    ///   [10] DLE, [11] ETX.
    /// Data packet (from the dongle while running), a 16-byte header and 4 bytes a point:
    ///   [0..11] 0, [12] frame counter, [13] 1 = spectrum, 0 = IQ samples, [14..15] payload
    ///   length (4 * ptlTxPoints); spectrum points are unsigned 32-bit powers (below 2^31, the
    ///   level in dB is 10 log10), IQ points are I then Q as signed 16-bit values.
    /// All values are little-endian.
    /// </summary>
    public static class VSA2017VirtualCOM
    {
        public const ushort txBufferMaxSize = 16384;
        /// <summary>
        /// One data packet: the 16-byte header and at most 16383 points (the length field is
        /// 16 bits).
        /// </summary>
        public const uint SingleRxBufferMaxSize = 16 + 65536;
        public const int RxBufferTotal = 8;

        public enum CommandID : byte
        {
            ConfigDongle = 0x01,
            SendCalibrationTable = 0x02
        }

        public enum RegularByte : byte
        {
            ETX = 0x03,
            DLE = 0x10
        }

        /// <summary>
        /// The code in an ack. The form shows any code other than Everything_OK by its name.
        /// </summary>
        public enum ErrorType : ushort
        {
            Everything_OK = 0,
            Checksum_Error,
            Command_ID_Error,
            Data_Length_Error
        }

        /// <summary>
        /// Builds the packet into _txBuffer (a new, larger array when it does not fit) and
        /// returns its length.
        /// ConfigDongle: the sub ID marks which settings to apply (32767 all); the payload holds
        /// the ptl register settings in the order of VSA2017ParameterInfo (ptlFrequency shifted
        /// by FrequencyOffset Hz, the frequency the dongle tunes to, at byte 6, ptlMode at bytes
        /// 24-25, so bit 7 of byte 25 is the run bit, bit 15 of ptlMode), then DemodulationMode
        /// and SamplesDividedBySymbol.
        /// SendCalibrationTable: the payload is the calibration table at the start of _txBuffer
        /// (entry count in the first two bytes, then two bytes an entry).
        /// </summary>
        public static ushort Make_Command_Packet(TSADongleInfo _TSADongle, byte _ID, ushort _SubID, ref byte[] _txBuffer)
        {
            MemoryStream payload = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(payload);

            if (_ID == Convert.ToByte(CommandID.ConfigDongle))
            {
                VSA2017ParameterInfo para = _TSADongle.VSA2017Para;
                writer.Write((ulong)((long)para.ptlFrequency + para.FrequencyOffset));
                writer.Write(para.ptlStepFrequency);
                writer.Write(para.ptlPoints);
                writer.Write(para.ptlMode);
                writer.Write(para.ptlMainPeriod);
                writer.Write(para.ptlADCTrgoPrescaler);
                writer.Write(para.ptlADCTrgoPeriod);
                writer.Write(para.ptlSampleBufferSize);
                writer.Write(para.ptlTxPoints);
                writer.Write(para.ptlCICLoopCount);
                writer.Write(para.ptlCICDelayCount);
                writer.Write(para.ptlCICShiftCount);
                writer.Write(para.ptlRBWTableIndex);
                writer.Write(para.ptlVBWTableIndex);
                writer.Write(para.ptlAttn);
                writer.Write(para.ptlSetAmplitudePin);
                writer.Write(para.ptlVGCPara);
                writer.Write(para.ptlDDSVariable);
                writer.Write(para.ptlDDSIncrement);
                writer.Write(para.ptlDDSNumber);
                writer.Write(para.ptlMax2112XTALDividerRegister);
                writer.Write(para.ptlMax2112LowpassFilterRegister);
                writer.Write(para.ptlMax2112ControlRegister);
                writer.Write(para.ptlPllDelayPeriod);
                writer.Write(para.ptlSampleIndex);
                writer.Write(para.DemodulationMode);
                writer.Write(Convert.ToUInt16(para.SamplesDividedBySymbol));
            }
            else
            {
                writer.Write(_txBuffer, 0, 2 + 2 * (_txBuffer[0] + _txBuffer[1] * 256));
            }
            writer.Flush();

            byte[] data = payload.ToArray();
            byte[] packet = new byte[data.Length + 12];
            packet[0] = (byte)RegularByte.DLE;
            packet[1] = _ID;
            packet[2] = (byte)(_SubID & 0xFF);
            packet[3] = (byte)(_SubID >> 8);
            packet[4] = (byte)(data.Length & 0xFF);
            packet[5] = (byte)(data.Length >> 8);
            Array.Copy(data, 0, packet, 6, data.Length);

            uint checksum = 0;
            for (int i = 1; i < data.Length + 6; i++)
                checksum += packet[i];
            Array.Copy(BitConverter.GetBytes(checksum), 0, packet, data.Length + 6, 4);

            packet[data.Length + 10] = (byte)RegularByte.DLE;
            packet[data.Length + 11] = (byte)RegularByte.ETX;

            if (packet.Length > _txBuffer.Length)
                _txBuffer = packet;
            else
                Array.Copy(packet, _txBuffer, packet.Length);
            return (ushort)packet.Length;
        }
    }
}
