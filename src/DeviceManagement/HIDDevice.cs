using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceManagement
{
    /// <summary>
    /// The TSA2012 dongles: HID interfaces, whose serial number is read from the device.
    /// </summary>
    public static class HIDDevice
    {
        [DllImport("hid.dll")]
        private static extern void HidD_GetHidGuid(ref Guid HidGuid);

        [DllImport("hid.dll")]
        private static extern bool HidD_GetSerialNumberString(IntPtr HidDeviceObject, byte[] Buffer, int BufferLength);

        internal static Guid Return_HID_Guid()
        {
            Guid hidGuid = Guid.Empty;
            HidD_GetHidGuid(ref hidGuid);
            return hidGuid;
        }

        /// <summary>
        /// Rebuilds the list entries with _VID/_PID from the attached HID interfaces, from
        /// _StartIndex on (see USBDongle.Refresh_List).
        /// </summary>
        public static void Catch_HID_Handle(int _VID, int _PID, List<USBDongleInfo> _USBDongle, int _StartIndex)
        {
            USBDongle.Refresh_List(Return_HID_Guid(), _VID, _PID, _USBDongle, _StartIndex, path =>
            {
                IntPtr handle = SetupApi.Open_Device(path);
                if (handle == Win32.Kernel.INVALID_HANDLE_VALUE)
                    return null;

                // USB string descriptors hold at most 126 wide chars.
                byte[] buffer = new byte[256];
                if (HidD_GetSerialNumberString(handle, buffer, buffer.Length) == false)
                {
                    Win32.Kernel.CloseHandle(handle);
                    return null;
                }
                string serialNumber = Encoding.Unicode.GetString(buffer).TrimEnd('\0');
                return new USBDongleInfo(handle, serialNumber, _VID, _PID) { DevicePath = path };
            });
        }
    }
}
