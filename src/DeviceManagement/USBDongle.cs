using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceManagement
{
    public static class USBDongle
    {
        // Index 0: the TSA2012 (HID); index 1: the VSA2017 (virtual COM port).
        public static readonly int[] VendorID = { 0x0483, 0x0483 };
        public static readonly int[] ProductID = { 0x5750, 0x5740 };

        /// <summary>
        /// Bit 0 is set when the attached TSA2012 interfaces differ from the list entries with
        /// VendorID[0]/ProductID[0], bit 1 likewise for the VSA2017 with index 1. Zero when
        /// nothing changed.
        /// </summary>
        public static byte Need_To_Recapture_Dongle(int[] _VendorID, int[] _ProductID, List<USBDongleInfo> _USBDongle)
        {
            // The capture thread calls this in a loop with no delay, so each poll waits first.
            Thread.Sleep(300);

            byte flag = 0;
            Guid[] classGuid = { HIDDevice.Return_HID_Guid(), SerialDevice.ComPortInterfaceGuid };
            for (int i = 0; i < 2; i++)
            {
                List<string> attached = SetupApi.Get_Interface_Paths(classGuid[i], _VendorID[i], _ProductID[i]);
                List<string> listed = _USBDongle.Where(d => d.VID == _VendorID[i] && d.PID == _ProductID[i]).Select(d => d.DevicePath).ToList();
                if (attached.Count != listed.Count || attached.Except(listed, StringComparer.OrdinalIgnoreCase).Any())
                    flag |= (byte)(1 << i);
            }
            return flag;
        }

        public static bool Is_USBDongle_Same(USBDongleInfo _USBDongle1, USBDongleInfo _USBDongle2)
        {
            return _USBDongle1.DeviceHandle == _USBDongle2.DeviceHandle
                && _USBDongle1.SerialNumber == _USBDongle2.SerialNumber
                && _USBDongle1.VID == _USBDongle2.VID
                && _USBDongle1.PID == _USBDongle2.PID;
        }

        /// <summary>
        /// Replaces the list entries with _VID/_PID by one entry per attached interface path,
        /// inserted from _StartIndex on. Entries whose path is still attached are kept with their
        /// open handle; the handles of vanished ones are closed. A new path is opened with
        /// _Open, which returns null when the device cannot be opened.
        /// </summary>
        internal static void Refresh_List(Guid _ClassGuid, int _VID, int _PID, List<USBDongleInfo> _USBDongle, int _StartIndex, Func<string, USBDongleInfo> _Open)
        {
            List<string> paths = SetupApi.Get_Interface_Paths(_ClassGuid, _VID, _PID);
            List<USBDongleInfo> old = _USBDongle.Where(d => d.VID == _VID && d.PID == _PID).ToList();
            _USBDongle.RemoveAll(d => d.VID == _VID && d.PID == _PID);

            List<USBDongleInfo> found = new List<USBDongleInfo>();
            foreach (string path in paths)
            {
                USBDongleInfo dongle = old.Find(d => string.Equals(d.DevicePath, path, StringComparison.OrdinalIgnoreCase));
                if (dongle != null)
                    old.Remove(dongle);
                else
                    dongle = _Open(path);
                if (dongle != null)
                    found.Add(dongle);
            }

            foreach (USBDongleInfo dongle in old)
                Win32.Kernel.CloseHandle(dongle.DeviceHandle);

            _USBDongle.InsertRange(Math.Min(_StartIndex, _USBDongle.Count), found);
        }
    }
}
