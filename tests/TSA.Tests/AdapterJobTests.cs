using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using CustomizeButtons;
using Protocol;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The TSA2012 serial adapter (jobs 35 and 36). The adapter's line is a socat pty pair: the
    /// form's end under a name Mono lists as a serial port (opened through the LD_PRELOAD shim
    /// that test.sh gives the test host), the adapter's end written by the test. Mono never
    /// raises DataReceived, so the form's handler is called as the event calls it once the reply
    /// is in the port; the packets the form sends are read from its buffer.
    /// </summary>
    public class AdapterJobTests : IDisposable
    {
        private static readonly SecondFunctionButtonInfo[] Buttons = SecondFunctionButtonsDefine.TSA2012AdapterSecondFunctionButtons;
        private readonly string port = "/dev/ttyUSB-tsa-test-" + Process.GetCurrentProcess().Id;
        private readonly string adapter = Path.GetTempFileName();
        private readonly string settings = SystemFolder.FoldersOperation.AdapterFolderPath + "\\settings.dat";
        private readonly Process socat;
        private readonly FormSession session;
        private readonly FileStream adapterEnd;

        public AdapterJobTests()
        {
            File.Delete(adapter);
            socat = Process.Start(new ProcessStartInfo("socat", "-T 60 pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + adapter) { UseShellExecute = false });
            SystemFolder.FoldersOperation.Create_Folders();
            File.WriteAllText(settings, "COM9\n");
            session = new FormSession();
            session.Assert_Wait(() => SerialPort.GetPortNames().Contains(port) && File.Exists(adapter), "adapter line");
            adapterEnd = new FileStream(adapter, FileMode.Open, FileAccess.Write);
            session.Click("btnSystem", "Adapter");
        }

        public void Dispose()
        {
            session.Dispose();
            adapterEnd.Dispose();
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
            File.Delete(port);
            File.Delete(adapter);
        }

        private string Message
        {
            get { return session.Get<Label>("lblMessage").Text; }
        }

        private List<byte> Sent
        {
            get { return session.Get<List<byte>>("UartTxBuffer"); }
        }

        /// <summary>
        /// Remote on, then the adapter's port chosen, which the form opens and keeps.
        /// </summary>
        private void Remote_On()
        {
            session.Click("btnSecondFunction", Buttons[0].Description);
            Assert.Equal(AllButtons.Return_Button_Text(Buttons[0].Description, AllButtons.SwitchStatusText[1], string.Empty), session.Button("btnSecondFunction", Buttons[0].Description).Text);
            Assert.True(session.Button("btnSecondFunction", Buttons[4].Description).Enabled);
            session.Choose(Buttons[1].Description, Array.IndexOf(SerialPort.GetPortNames(), port));
            Assert.Equal(port, File.ReadAllText(settings).Trim());
            Assert.Equal(AllButtons.Return_Button_Text(Buttons[1].Description, port, string.Empty), session.Button("btnSecondFunction", Buttons[1].Description).Text);
            Assert.True(session.Get<SerialPort>("serialPort").IsOpen);
        }

        /// <summary>
        /// A packet as the adapter sends it: written at the adapter's end, and once all of it is
        /// in the form's port, handed to serialPort_DataReceived on another thread, as the event
        /// would be raised.
        /// </summary>
        private void Receive(TSA2012Adapter.CommandID _ID, byte _Sub, params byte[] _Payload)
        {
            List<byte> packet = new List<byte> { TSA2012Adapter.PacketHeader, (byte)_ID, _Sub, (byte)_Payload.Length, (byte)(_Payload.Length >> 8) };
            packet.AddRange(_Payload);
            packet.Add(packet.Skip(1).Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            adapterEnd.Write(packet.ToArray(), 0, packet.Count);
            adapterEnd.Flush();
            SerialPort serialPort = session.Get<SerialPort>("serialPort");
            session.Assert_Wait(() => serialPort.BytesToRead == packet.Count, "the reply in the port");
            System.Threading.Tasks.Task.Run(() => session.Call("serialPort_DataReceived", serialPort, null)).Wait();
            session.Pump(20);
        }

        private List<byte> Packet(TSA2012Adapter.CommandID _ID, params object[] _Object)
        {
            List<byte> packet = new List<byte>();
            TSA2012Adapter.Make_Command_Packet(packet, _ID, _Object);
            return packet;
        }

        [Fact]
        public void Job35_RemoteSweep_SendsRunWithTheSettingsShowsTheDataAndResends()
        {
            Remote_On();

            session.Master.PerformClick();
            session.Pump(50);
            Assert.Equal(Packet(TSA2012Adapter.CommandID.Run, session.Dongle), Sent);
            Receive(TSA2012Adapter.CommandID.Ack, (byte)TSA2012.ErrorType.Everything_OK);
            Assert.Equal("Command succeed!", Message);

            // Block 1 holds points 61 to 121.
            float[] amplitudes = Enumerable.Range(0, 61).Select(i => -80f + i / 4f).ToArray();
            AxTeeChart.AxTChart chart = session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
            Receive(TSA2012Adapter.CommandID.Data, 1, amplitudes.SelectMany(BitConverter.GetBytes).ToArray());
            Assert.Equal(122, chart.Series(2).Count);
            Assert.Equal(amplitudes.Select(a => a + session.Get<double>("UnitOffset")), Enumerable.Range(61, 61).Select(i => chart.Series(2).get_PointValue(i)));

            Receive(TSA2012Adapter.CommandID.Nack, (byte)TSA2012.ErrorType.Points_Error);
            Assert.Equal(session.Call("Return_TSA2012_Error_Text", TSA2012.ErrorType.Points_Error), Message);

            // Without an answer the Stop is sent again twice, then the adapter is given up.
            session.Master.PerformClick();
            Assert.Equal(Packet(TSA2012Adapter.CommandID.Stop, null), Sent);
            session.Assert_Wait(() => Message == Common.Constant.MessageText[4], "resend");
            session.Assert_Wait(() => Message == Common.Constant.MessageText[3], "no answer");
        }

        [Fact]
        public void Job36_Calibration_UploadsAndChecksEveryBlockAndReadsTheSerialNumberBack()
        {
            Remote_On();
            File.WriteAllLines(SystemFolder.FoldersOperation.CalibrationFolderPath + "\\TSA2012Calibration.txt",
                new[] { "TS41800002" }.Concat(Enumerable.Range(1, 17).Select(i => i.ToString("X2") + "0A0B")));
            session.Click("btnSecondFunction", Buttons[3].Description);
            byte[][] data = CalibrationFile.TSA2012.CalibrationData;

            // Each ack sends the next block, up to SaveFile; its ack asks for the data back.
            for (byte sub = 1; sub <= (byte)TSA2012Adapter.SendCalibrationDataCommandSubID.SaveFile; sub++)
            {
                Assert.Equal(Packet(TSA2012Adapter.CommandID.SendCalibrationData, sub, data), Sent);
                Receive(TSA2012Adapter.CommandID.Ack, (byte)TSA2012.ErrorType.Everything_OK);
            }
            Assert.Equal("100% data have been sent!", Message);
            Assert.Equal(Packet(TSA2012Adapter.CommandID.ReceiveCalibrationData, null), Sent);
            Receive(TSA2012Adapter.CommandID.Ack, (byte)TSA2012.ErrorType.Everything_OK);
            Assert.Equal("Start to check out!", Message);

            Receive(TSA2012Adapter.CommandID.CalibrationData, 0, 0x54);
            Assert.Equal("Error happened in 0% !", Message);
            for (byte sub = 0; sub < data.Length; sub++)
                Receive(TSA2012Adapter.CommandID.CalibrationData, sub, data[sub]);
            Assert.Equal("100% data have been check out successfully!", Message);
            ComboBox devices = session.Get<ComboBox[]>("cboDeviceSerialNumber")[0];
            Assert.Equal(new object[] { "TS41800002" }, devices.Items.Cast<object>());

            // Read back: the adapter answers with its dongle's serial number.
            session.Click("btnSecondFunction", Buttons[2].Description);
            Assert.Equal(Packet(TSA2012Adapter.CommandID.ReceiveCalibrationData, null), Sent);
            Receive(TSA2012Adapter.CommandID.CalibrationData, (byte)TSA2012Adapter.ReceiveCalibrationDataCommandSubID.SerialNumber, System.Text.Encoding.ASCII.GetBytes("TS41800003"));
            Assert.Equal(new object[] { "TS41800003" }, devices.Items.Cast<object>());
            Assert.Equal("TS41800003", session.Dongle.USBDongleInfo.SerialNumber);
        }
    }
}
