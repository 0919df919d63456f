using System;
using System.Collections.Generic;

namespace DeviceManagement
{
    /// <summary>
    /// The VSA2017 dongles: virtual COM ports, whose serial number is the instance segment of the
    /// interface path.
    /// </summary>
    public static class SerialDevice
    {
        // GUID_DEVINTERFACE_COMPORT
        internal static readonly Guid ComPortInterfaceGuid = new Guid("86e0d1e0-8089-11d0-9ce4-08003e301f73");

        /// <summary>
        /// Rebuilds the list entries with _VID/_PID from the attached COM port interfaces, from
        /// _StartIndex on (see USBDongle.Refresh_List).
        /// </summary>
        public static void Get_Virtual_SerialPort_Handle(int _VID, int _PID, List<USBDongleInfo> _USBDongle, int _StartIndex)
        {
            USBDongle.Refresh_List(ComPortInterfaceGuid, _VID, _PID, _USBDongle, _StartIndex, path =>
            {
                IntPtr handle = SetupApi.Open_Device(path);
                if (handle == Win32.Kernel.INVALID_HANDLE_VALUE)
                    return null;
                return new USBDongleInfo(handle, Return_Serial_Number(path), _VID, _PID) { DevicePath = path };
            });
        }

        /// <summary>
        /// The segment after the vid/pid one: \\?\usb#vid_0483&amp;pid_5740#VS63800001#{...} gives
        /// VS63800001. Paths may come in lower case, serial numbers are upper case.
        /// </summary>
        private static string Return_Serial_Number(string _Path)
        {
            string[] segments = _Path.Split('#');
            int index = Array.FindIndex(segments, s => s.IndexOf("pid_", StringComparison.OrdinalIgnoreCase) >= 0);
            return index >= 0 && index + 1 < segments.Length ? segments[index + 1].ToUpperInvariant() : string.Empty;
        }
    }
}
