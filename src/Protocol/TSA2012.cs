namespace Protocol
{
    /// <summary>
    /// Result codes and rules shared by the two ways of reaching a TSA2012: the driver DLL
    /// (TSA2012API) and the serial adapter (TSA2012Adapter, where the code travels in byte 2 of an
    /// Ack or Nack packet).
    /// </summary>
    public static class TSA2012
    {
        public enum ErrorType : byte
        {
            Everything_OK = 0,
            Port_Fail,
            CalibrationFile_Inexistence,
            CalibrationFile_Format_Error,
            Frequency_Error,
            Step_Error,
            Points_Error,
            RBW_Error,
            Amplitude_Error,
            SweepTime_Error,
            ExternalAttenuator_Error,
            Frequency_Over_Band_Error,
            Frequency_Over_Bar_Error,
            Calibration_Command_DataLength_Error,
            Calibration_Command_Format_Error,
            Calibration_Command_SubID_Error,
            Command_Format_Error,
            Dongle_Detached_Error,
            Flash_Error,
            Frequency_850MHz_Rules_Error,
            Mode_Error,
            System_Busy
        }

        /// <summary>
        /// The dongle sweeps an odd number of points so that one point sits on the centre
        /// frequency: an even setting gets one point more (400 gives 401). A sweep is complete
        /// when the received points reach this count.
        /// </summary>
        public static uint Get_Actual_Points(uint _Points)
        {
            if ((_Points % 2) == 0)
                return _Points + 1;

            return _Points;
        }
    }
}
