using System;

namespace DeviceManagement
{
    /// <summary>
    /// One attached dongle: the handle it was opened with, its serial number and its USB ids. A
    /// default-constructed one (zero handle, empty serial, zero ids) stands for "no dongle".
    /// </summary>
    public class USBDongleInfo
    {
        public IntPtr DeviceHandle { get; }
        public string SerialNumber { get; }
        public int VID { get; }
        public int PID { get; }

        /// <summary>
        /// Interface path the handle was opened from; a rescan keeps the entries (and handles) of
        /// the paths still attached. Null for entries not made by a device scan.
        /// </summary>
        internal string DevicePath { get; set; }

        public USBDongleInfo()
            : this(IntPtr.Zero, string.Empty, 0, 0)
        {
        }

        public USBDongleInfo(IntPtr _DeviceHandle, string _SerialNumber, int _VID, int _PID)
        {
            DeviceHandle = _DeviceHandle;
            SerialNumber = _SerialNumber;
            VID = _VID;
            PID = _PID;
        }
    }
}
