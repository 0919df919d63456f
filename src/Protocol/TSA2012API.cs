using System;
using System.Runtime.InteropServices;
using DongleParameter;

namespace Protocol
{
    /// <summary>
    /// The TSA2012 driver DLL. Run_Sweep hands the sweep settings to the dongle and starts it;
    /// Receive_Data_From_Dongle then returns the sweep in blocks of at most 61 points: _ID is the
    /// index of the block's first point, _Length the number of points, _Data the levels in dBm.
    /// Blocks follow each other through the sweep (0, 61, 122, ...) and start at 0 again for the
    /// next sweep. It returns 1 for a block and anything else when no data comes (for example
    /// when the dongle is stopped).
    /// </summary>
    public static class TSA2012API
    {
        [DllImport("TSA2012API.dll")]
        public static extern byte Receive_Data_From_Dongle(IntPtr _Handle, ref int _ID, ref double _Data, ref int _Length);

        /// <summary>
        /// _Path: the ASCII bytes of the master folder path (no terminating zero). _SerialNumber:
        /// a 10-byte buffer for the serial number. Returns 0 when the driver has no serial number.
        /// </summary>
        [DllImport("TSA2012API.dll")]
        public static extern byte Output_Serial_Number(ref byte _Path, ref byte _SerialNumber);

        /// <summary>
        /// _StartFrequency in 10 Hz, _Step and _RBW in Hz, _SweepTime and _Amplitude are the
        /// indexes of the settings; returns a TSA2012.ErrorType code.
        /// </summary>
        [DllImport("TSA2012API.dll")]
        private static extern byte Run_Sweep(IntPtr _Handle, uint _StartFrequency, uint _Step, uint _Points, uint _RBW, uint _SweepTime, int _Amplitude, byte _ExternalAttenuator);

        [DllImport("TSA2012API.dll")]
        private static extern byte Stop_Sweep(IntPtr _Handle);

        public static TSA2012.ErrorType Run_Dongle(TSADongleInfo _TSADongle)
        {
            TSA2012ParameterInfo para = _TSADongle.TSA2012Para;
            uint rbw = (uint)DongleParameter.TSA2012.Return_RBW_Value(DongleParameter.TSA2012.Return_RBW_Index(_TSADongle), false);

            return (TSA2012.ErrorType)Run_Sweep(_TSADongle.USBDongleInfo.DeviceHandle, para.StartFrequency, para.Step, para.Points,
                rbw, para.SweepTime, para.Amplitude, Convert.ToByte(para.ExternalAttenuator));
        }

        public static TSA2012.ErrorType Stop_Dongle(TSADongleInfo _TSADongle)
        {
            return (TSA2012.ErrorType)Stop_Sweep(_TSADongle.USBDongleInfo.DeviceHandle);
        }
    }
}
