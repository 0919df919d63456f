using System;
using System.Collections.Generic;
using DongleParameter;

namespace Protocol
{
    /// <summary>
    /// UART packets to and from a TSA2012 behind the serial adapter. Every packet, in both
    /// directions:
    ///   [0] PacketHeader, [1] CommandID, [2] sub ID, [3..4] payload length N (little-endian),
    ///   [5..4+N] payload, [5+N] checksum = XOR of bytes 1 to 4+N.
    /// Byte 2 is the error code in Ack/Nack packets, the block number in Data packets (the block
    /// starts at point 61 * block; the payload is up to 61 little-endian floats in dBm) and the
    /// calibration sub ID in calibration packets (the payload is that block of the data).
    /// </summary>
    public static class TSA2012Adapter
    {
        public const byte PacketHeader = 0xAA;

        public enum CommandID : byte
        {
            // to the adapter
            Run = 0x01,
            Stop = 0x02,
            SendCalibrationData = 0x03,
            ReceiveCalibrationData = 0x04,
            // from the adapter
            Ack = 0x81,
            Nack = 0x82,
            Data = 0x83,
            CalibrationData = 0x84
        }

        /// <summary>
        /// The blocks of the calibration data; the sub ID is the block's index in the data. The
        /// upload sends AmplitudeCalibrationTable00 to FrequencyOffset one by one (the serial
        /// number is the dongle's own and is not sent), then SaveFile (no payload) makes the
        /// adapter store them.
        /// </summary>
        public enum SendCalibrationDataCommandSubID : byte
        {
            SerialNumber = 0,
            AmplitudeCalibrationTable00,
            AmplitudeCalibrationTable01,
            AmplitudeCalibrationTable02,
            AmplitudeCalibrationTable03,
            AmplitudeCalibrationTable04,
            AmplitudeCalibrationTable05,
            AmplitudeCalibrationTable06,
            AmplitudeCalibrationTable07,
            AmplitudeCalibrationTable08,
            AmplitudeCalibrationTable09,
            AmplitudeCalibrationTable10,
            AmplitudeCalibrationTable11,
            AmplitudeCalibrationTable12,
            AmplitudeCalibrationTable13,
            AmplitudeCalibrationTable14,
            AmplitudeCalibrationTable15,
            FrequencyOffset,
            SaveFile
        }

        /// <summary>
        /// The blocks the adapter sends back after ReceiveCalibrationData, in this order;
        /// FrequencyOffset is the last one. The SerialNumber block holds the 10 ASCII characters
        /// of the serial number, so checking the blocks also checks that the data belongs to the
        /// dongle.
        /// </summary>
        public enum ReceiveCalibrationDataCommandSubID : byte
        {
            SerialNumber = 0,
            AmplitudeCalibrationTable00,
            AmplitudeCalibrationTable01,
            AmplitudeCalibrationTable02,
            AmplitudeCalibrationTable03,
            AmplitudeCalibrationTable04,
            AmplitudeCalibrationTable05,
            AmplitudeCalibrationTable06,
            AmplitudeCalibrationTable07,
            AmplitudeCalibrationTable08,
            AmplitudeCalibrationTable09,
            AmplitudeCalibrationTable10,
            AmplitudeCalibrationTable11,
            AmplitudeCalibrationTable12,
            AmplitudeCalibrationTable13,
            AmplitudeCalibrationTable14,
            AmplitudeCalibrationTable15,
            FrequencyOffset
        }

        /// <summary>
        /// What the last command was, which decides how the replies are read: [0] sweep,
        /// [1] stop, [2] serial number read-back, [3] calibration upload and check.
        /// </summary>
        public static readonly string[] CommandString = { "Sweep", "Stop", "Read back", "Calibration" };

        /// <summary>
        /// Builds a packet into _TxBuffer (cleared first). _Object: Run { TSADongleInfo };
        /// SendCalibrationData { sub ID, calibration data }; Stop and ReceiveCalibrationData
        /// null (ReceiveCalibrationData asks for every block from sub ID 0 on).
        /// The calibration data is a list of blocks indexed by sub ID.
        /// </summary>
        public static void Make_Command_Packet(List<byte> _TxBuffer, CommandID _CommandID, object[] _Object)
        {
            byte subID = 0;
            List<byte> payload = new List<byte>();

            if (_CommandID == CommandID.Run)
            {
                TSA2012ParameterInfo para = ((TSADongleInfo)_Object[0]).TSA2012Para;
                payload.AddRange(BitConverter.GetBytes(para.StartFrequency));
                payload.AddRange(BitConverter.GetBytes(para.Step));
                payload.AddRange(BitConverter.GetBytes(para.Points));
                payload.AddRange(BitConverter.GetBytes(para.ResolutionBandWidth));
                payload.AddRange(BitConverter.GetBytes(para.SweepTime));
                payload.AddRange(BitConverter.GetBytes(para.Amplitude));
                payload.Add(Convert.ToByte(para.ExternalAttenuator));
            }
            else if (_CommandID == CommandID.SendCalibrationData)
            {
                subID = Convert.ToByte(_Object[0]);
                IList<byte[]> calibrationData = (IList<byte[]>)_Object[1];
                if (subID < calibrationData.Count)
                    payload.AddRange(calibrationData[subID]);
            }

            _TxBuffer.Clear();
            _TxBuffer.Add(PacketHeader);
            _TxBuffer.Add((byte)_CommandID);
            _TxBuffer.Add(subID);
            _TxBuffer.Add((byte)(payload.Count & 0xFF));
            _TxBuffer.Add((byte)(payload.Count >> 8));
            _TxBuffer.AddRange(payload);
            _TxBuffer.Add(Return_Checksum(_TxBuffer, _TxBuffer.Count));
        }

        /// <summary>
        /// Adds one received byte to _RxBuffer. Returns true when _RxBuffer holds a whole packet
        /// with a correct checksum (the caller clears it after use). A buffer that does not start
        /// with the header or whose checksum is wrong is cleared.
        /// </summary>
        public static bool Capture_Receive_Packet(List<byte> _RxBuffer, byte _Byte)
        {
            _RxBuffer.Add(_Byte);

            if (_RxBuffer[0] != PacketHeader)
            {
                _RxBuffer.Clear();
                return false;
            }

            if (_RxBuffer.Count < 5)
                return false;

            int length = _RxBuffer[3] + _RxBuffer[4] * 256;
            if (_RxBuffer.Count < length + 6)
                return false;

            if (_RxBuffer[length + 5] == Return_Checksum(_RxBuffer, length + 5))
                return true;

            _RxBuffer.Clear();
            return false;
        }

        /// <summary>
        /// True when the payload of a CalibrationData packet equals the block of _CalibrationData
        /// with the packet's sub ID.
        /// </summary>
        public static bool Compare_Calibration_Data(List<byte> _RxBuffer, IList<byte[]> _CalibrationData)
        {
            int subID = _RxBuffer[2];
            int length = _RxBuffer[3] + _RxBuffer[4] * 256;

            if (_CalibrationData[subID].Length != length)
                return false;

            for (int i = 0; i < length; i++)
            {
                if (_RxBuffer[5 + i] != _CalibrationData[subID][i])
                    return false;
            }

            return true;
        }

        private static byte Return_Checksum(List<byte> _Packet, int _Count)
        {
            byte checksum = 0;
            for (int i = 1; i < _Count; i++)
                checksum ^= _Packet[i];

            return checksum;
        }
    }
}
