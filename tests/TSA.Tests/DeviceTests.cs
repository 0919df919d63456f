/*
 * Exercises dongle detection over a devices file that each test writes and points TSA_DEVICES_FILE
 * at. Attach rewrites the file, and Poll calls Need_To_Recapture_Dongle to get a flag: going by
 * the asserts, bit 1 marks a change in the HID model and bit 2 a change in the serial model.
 * Rescan takes that flag and updates the shared list in the same steps as the main form's capture
 * thread. Dispose closes every handle the list holds and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeviceManagement;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// Device detection (job 1) over the devices file of the native stand-in: needs
    /// libwin32host.so and the dllmap config of the program beside the test assemblies.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Each line is a device path, a serial and a path to open, separated by tabs; the HID
        /// entry is expected with PID 0x5750.
        /// </summary>
        private const string HidLine = "\\\\?\\hid#vid_0483&pid_5750#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}\tTS41800001ABC\t/dev/null";
        private const string ComLine = "\\\\?\\usb#vid_0483&pid_5740#VS63800001#{86e0d1e0-8089-11d0-9ce4-08003e301f73}\tVS63800001\t/dev/null";
        /// <summary>
        /// The same model as ComLine, but with a lower-case serial in the path and a different
        /// serial in the second field.
        /// </summary>
        private const string SecondComLine = "\\\\?\\usb#vid_0483&pid_5740#vs63800002#{86e0d1e0-8089-11d0-9ce4-08003e301f73}\tVS63800002\t/dev/null";
        /// <summary>
        /// Its vendor ID makes Poll report no change while it is the only line.
        /// </summary>
        private const string OtherComLine = "\\\\?\\usb#vid_1234&pid_5740#XX63800009#{86e0d1e0-8089-11d0-9ce4-08003e301f73}\tXX63800009\t/dev/null";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own temporary file and
        /// empty list.
        /// </summary>
        private readonly string devicesFile = Path.GetTempFileName();
        private readonly List<USBDongleInfo> list = new List<USBDongleInfo>();

        public DeviceTests()
        {
            // The variable is set for the whole process before any poll, so detection reads this
            // file.
            Environment.SetEnvironmentVariable("TSA_DEVICES_FILE", devicesFile);
        }

        public void Dispose()
        {
            foreach (USBDongleInfo dongle in list)
                Win32.Kernel.CloseHandle(dongle.DeviceHandle);
            File.Delete(devicesFile);
        }

        private void Attach(params string[] lines)
        {
            File.WriteAllLines(devicesFile, lines);
        }

        private byte Poll()
        {
            return USBDongle.Need_To_Recapture_Dongle(USBDongle.VendorID, USBDongle.ProductID, list);
        }

        // The same steps as MainForm.Run_Dongle_Capture_Thread.
        private void Rescan(byte flag)
        {
            if ((flag & 1) != 0)
                HIDDevice.Catch_HID_Handle(USBDongle.VendorID[0], USBDongle.ProductID[0], list, 0);
            if ((flag & 2) != 0)
            {
                // Serial entries are placed after the HID ones: start is the number of HID
                // entries, so with one HID dongle serial scanning begins at index 1.
                int start = list.FindAll(d => d.VID == USBDongle.VendorID[0] && d.PID == USBDongle.ProductID[0]).Count;
                SerialDevice.Get_Virtual_SerialPort_Handle(USBDongle.VendorID[1], USBDongle.ProductID[1], list, start);
            }
        }

        [Fact]
        public void Plugging_And_Unplugging_Sets_The_Bit_Of_That_Model_Only()
        {
            Attach(OtherComLine);
            // A foreign device alone gives 0.
            Assert.Equal(0, Poll());

            Attach(OtherComLine, ComLine);
            byte flag = Poll();
            // A new serial dongle sets only bit 2; after the rescan the list matches the file and
            // Poll gives 0.
            Assert.Equal(2, flag);
            Rescan(flag);
            Assert.Equal(0, Poll());

            Attach(ComLine, HidLine);
            flag = Poll();
            // An added HID dongle sets only bit 1 while the serial one is still present.
            Assert.Equal(1, flag);
            Rescan(flag);
            Assert.Equal(0, Poll());

            Attach(HidLine);
            flag = Poll();
            // Removing the serial dongle sets bit 2 again, and the rescan drops its entry so only
            // the HID one remains.
            Assert.Equal(2, flag);
            Rescan(flag);
            Assert.Equal(0, Poll());
            Assert.Single(list);
        }

        [Fact]
        public void Rescan_Lists_Hid_Dongles_First_With_Serials_And_Keeps_Open_Handles()
        {
            Attach(ComLine);
            Rescan(Poll());
            // Kept so that the test can later check the entry is the same object and was not
            // rebuilt.
            USBDongleInfo vsa = list[0];
            Assert.Equal("VS63800001", vsa.SerialNumber);
            Assert.Equal(0x5740, vsa.PID);

            Attach(ComLine, HidLine);
            Rescan(Poll());
            // The HID dongle takes index 0 and pushes the serial entry to index 1.
            Assert.Equal("TS41800001ABC", list[0].SerialNumber);
            Assert.Equal(0x5750, list[0].PID);

            // A second VSA2017 comes: the first keeps its entry and open handle, which its
            // receive thread may be reading.
            Attach(ComLine, HidLine, SecondComLine);
            Rescan(Poll());
            Assert.Equal(3, list.Count);
            Assert.Same(vsa, list[1]);
            Assert.Equal("VS63800002", list[2].SerialNumber);
        }
    }
}
