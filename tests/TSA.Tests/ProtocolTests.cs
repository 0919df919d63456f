/*
 * Checks the byte layout of command packets for two dongle protocols, and the receive side of one.
 * VSA2017 packets are built into a caller-supplied byte array in this order: DLE, command ID, a
 * 16-bit argument, a 16-bit payload length, the payload, a 32-bit byte sum, then DLE and ETX.
 * TSA2012Adapter packets go into a List<byte>, with the command at byte 1, a 16-bit length at
 * bytes 3–4, the payload from byte 5 and one trailing byte. Received bytes are fed one at a time
 * to Capture_Receive_Packet, which reports a packet only on its last byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protocol;
using Xunit;

namespace TSA.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// These are fixed 2.4 GHz, 401-point settings so that each packet field can be checked;
        /// only the mode word varies.
        /// </summary>
        private static DongleParameter.TSADongleInfo Make_VSA2017_Dongle(ushort _Mode)
        {
            DongleParameter.TSADongleInfo dongle = new DongleParameter.TSADongleInfo();
            dongle.VSA2017Para.ptlFrequency = 2400000000;
            dongle.VSA2017Para.ptlPoints = 401;
            dongle.VSA2017Para.ptlMode = _Mode;
            dongle.VSA2017Para.ptlTxPoints = 401;
            return dongle;
        }

        [Fact]
        public void VSA2017_ConfigPacket_IsFramedAndCarriesRunBitInByte25()
        {
            byte[] tx = new byte[100];
            // 32767 ends up little-endian in bytes 2–3, as 0xFF then 0x7F.
            ushort length = VSA2017VirtualCOM.Make_Command_Packet(Make_VSA2017_Dongle(0x8123), Convert.ToByte(VSA2017VirtualCOM.CommandID.ConfigDongle), 32767, ref tx);

            // Stop_TSA2015_Dongle passes a 100-byte buffer and sends the first `length` bytes.
            Assert.True(length <= 100);
            Assert.Equal(100, tx.Length);
            Assert.Equal((byte)VSA2017VirtualCOM.RegularByte.DLE, tx[0]);
            Assert.Equal((byte)VSA2017VirtualCOM.CommandID.ConfigDongle, tx[1]);
            Assert.Equal(32767, tx[2] + tx[3] * 256);
            // The 12 bytes outside the payload are 6 of header, 4 of checksum, and the closing DLE
            // and ETX.
            Assert.Equal(length - 12, tx[4] + tx[5] * 256);
            Assert.Equal(2400000000UL, BitConverter.ToUInt64(tx, 6));
            // The mode word sits at bytes 24–25, so its bit 15 is bit 7 of byte 25; 0x8123 puts
            // 0x81 there.
            Assert.Equal(0x8123, BitConverter.ToUInt16(tx, 24));
            Assert.Equal(0x80, tx[25] & 0x80);
            Assert.Equal((byte)VSA2017VirtualCOM.RegularByte.DLE, tx[length - 2]);
            Assert.Equal((byte)VSA2017VirtualCOM.RegularByte.ETX, tx[length - 1]);

            uint sum = 0;
            // The sum runs from the command byte to the last payload byte, leaves out the leading
            // DLE, and wraps as a uint.
            for (int i = 1; i < length - 6; i++)
                sum += tx[i];
            Assert.Equal(sum, BitConverter.ToUInt32(tx, length - 6));

            // Stop_TSA2015_Dongle clears bit 7 of byte 25: that is ptlMode bit 15 only.
            VSA2017VirtualCOM.Make_Command_Packet(Make_VSA2017_Dongle(0x0123), Convert.ToByte(VSA2017VirtualCOM.CommandID.ConfigDongle), 32767, ref tx);
            Assert.Equal(0, tx[25] & 0x80);
            Assert.Equal(0x0123, BitConverter.ToUInt16(tx, 24));
        }

        [Fact]
        public void VSA2017_CalibrationPacket_CarriesTheTableFromTheBufferStart()
        {
            // CalibrationFile.VSA2017 leaves the entry count and the 16-bit entries at the start
            // of txBuffer; the rest of the buffer is not part of the table.
            byte[] table = { 2, 0, 0x10, 0xFF, 0x20, 0x00 };
            byte[] tx = new byte[VSA2017VirtualCOM.txBufferMaxSize];
            table.CopyTo(tx, 0);
            // 0x77 sits just past the table. It shows the payload stops where the table ends: a
            // 16-bit count of 2 followed by two 16-bit entries makes 2 + 2 * 2 = 6 bytes.
            tx[6] = 0x77;
            // The dongle settings are left empty because this command takes its data from the
            // buffer. The table is moved from offset 0 to the payload at offset 6 within the same
            // array.
            ushort length = VSA2017VirtualCOM.Make_Command_Packet(new DongleParameter.TSADongleInfo(), Convert.ToByte(VSA2017VirtualCOM.CommandID.SendCalibrationTable), 32768, ref tx);

            Assert.Equal(table.Length + 12, length);
            Assert.Equal((byte)VSA2017VirtualCOM.CommandID.SendCalibrationTable, tx[1]);
            Assert.Equal(32768, tx[2] + tx[3] * 256);
            Assert.Equal(table.Length, tx[4] + tx[5] * 256);
            Assert.Equal(table, tx.Skip(6).Take(table.Length).ToArray());
            Assert.Equal((byte)VSA2017VirtualCOM.RegularByte.ETX, tx[length - 1]);
        }

        [Fact]
        public void TSA2012Adapter_RunPacket_IsCapturedWholeAndACorruptOneIsDropped()
        {
            DongleParameter.TSADongleInfo dongle = new DongleParameter.TSADongleInfo();
            dongle.TSA2012Para.StartFrequency = 10000000;
            dongle.TSA2012Para.Step = 100000;
            dongle.TSA2012Para.Points = 401;
            List<byte> tx = new List<byte>();
            // The dongle is passed inside an object array. The start frequency is the first
            // payload field, a 32-bit value at byte 5.
            TSA2012Adapter.Make_Command_Packet(tx, TSA2012Adapter.CommandID.Run, new object[] { dongle });

            Assert.Equal((byte)TSA2012Adapter.CommandID.Run, tx[1]);
            Assert.Equal(tx.Count - 6, tx[3] + tx[4] * 256);
            Assert.Equal(10000000U, BitConverter.ToUInt32(tx.ToArray(), 5));

            List<byte> rx = new List<byte>();
            for (int i = 0; i < tx.Count; i++)
                Assert.Equal(i == tx.Count - 1, TSA2012Adapter.Capture_Receive_Packet(rx, tx[i]));
            Assert.Equal(tx, rx);

            List<byte> bad = new List<byte>(tx);
            // Flipping bit 4 of byte 7, inside the start frequency, makes the packet fail: no byte
            // returns true and rx ends empty.
            bad[7] ^= 0x10;
            rx.Clear();
            foreach (byte b in bad)
                Assert.False(TSA2012Adapter.Capture_Receive_Packet(rx, b));
            Assert.Empty(rx);

            // Noise before a packet is skipped.
            rx.Clear();
            // The stray 0x55 is not taken as a header, and the packet that follows is still
            // captured.
            Assert.False(TSA2012Adapter.Capture_Receive_Packet(rx, 0x55));
            bool captured = false;
            foreach (byte b in tx)
                captured = TSA2012Adapter.Capture_Receive_Packet(rx, b);
            Assert.True(captured);
        }

        [Fact]
        public void TSA2012Adapter_CalibrationUpload_SendsTheBlockOfItsSubID()
        {
            // CalibrationFile.TSA2012.CalibrationData: one block per sub ID, block 0 the serial number.
            byte[][] data = new byte[(int)TSA2012Adapter.ReceiveCalibrationDataCommandSubID.FrequencyOffset + 1][];
            // Each block starts with its own index, so the payload shows which block was taken.
            for (int i = 0; i < data.Length; i++)
                data[i] = new byte[] { (byte)i, 0x20, 0x30 };
            Assert.Equal(0, (int)TSA2012Adapter.ReceiveCalibrationDataCommandSubID.SerialNumber);
            Assert.Equal((int)TSA2012Adapter.ReceiveCalibrationDataCommandSubID.FrequencyOffset, (int)TSA2012Adapter.SendCalibrationDataCommandSubID.FrequencyOffset);

            List<byte> tx = new List<byte>();
            // The sub ID lands in byte 2, and its block, 3 bytes here, follows from byte 5.
            TSA2012Adapter.Make_Command_Packet(tx, TSA2012Adapter.CommandID.SendCalibrationData, new object[] { TSA2012Adapter.SendCalibrationDataCommandSubID.AmplitudeCalibrationTable03, data });
            int subID = (int)TSA2012Adapter.SendCalibrationDataCommandSubID.AmplitudeCalibrationTable03;
            Assert.Equal(subID, tx[2]);
            Assert.Equal(data[subID], tx.Skip(5).Take(3).ToArray());

            // SaveFile, the last sub ID, has no block.
            TSA2012Adapter.Make_Command_Packet(tx, TSA2012Adapter.CommandID.SendCalibrationData, new object[] { (byte)TSA2012Adapter.SendCalibrationDataCommandSubID.SaveFile, data });
            // Reusing tx gives 6 bytes, not the earlier count plus 6, so building a packet clears
            // the list first. The 6 bytes are the 5-byte header and the trailing byte, with no
            // payload.
            Assert.Equal(6, tx.Count);
        }

        [Fact]
        public void TSA2012Adapter_CompareCalibrationData_MatchesTheBlockOfTheReplySubID()
        {
            byte[][] data = { new byte[] { 1, 2 }, new byte[] { 7, 8, 9 } };
            List<byte> rx = new List<byte> { TSA2012Adapter.PacketHeader, (byte)TSA2012Adapter.CommandID.CalibrationData, 1, 3, 0, 7, 8, 9, 0 };

            // Sub ID 1 at byte 2 selects data[1], and the 3 bytes at positions 5–7 equal {7, 8,
            // 9}.
            Assert.True(TSA2012Adapter.Compare_Calibration_Data(rx, data));
            rx[6] = 0;
            // Changing one payload byte fails the match. Sub ID 0 then selects {1, 2}, which
            // differs from the payload in both length and content.
            Assert.False(TSA2012Adapter.Compare_Calibration_Data(rx, data));
            rx[2] = 0;
            Assert.False(TSA2012Adapter.Compare_Calibration_Data(rx, data));
        }

        [Fact]
        public void TSA2012_SweepEndsAtAnOddPointCount()
        {
            // An even count of 400 is raised to 401; an odd 401 stays as it is.
            Assert.Equal(401U, Protocol.TSA2012.Get_Actual_Points(400));
            Assert.Equal(401U, Protocol.TSA2012.Get_Actual_Points(401));
        }
    }
}
