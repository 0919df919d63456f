using DongleParameter;
using System;
using System.Collections.Generic;

namespace SpectrumAnalyzer.ChannelPower
{
    /// <summary>
    /// Bandwidths are in Hz. Coordinate holds two point indexes per channel (start, end) in
    /// channel order; Value holds one power per channel in the unit of the trace (dB).
    /// </summary>
    public class ChannelPowerInfo
    {
        public bool Enable;
        public int SeriesIndex;
        public int ChannelNumber;
        public uint ChannelBandWidth;
        public uint SignalBandWidth;
        public double rbwFactor;
        public List<int> Coordinate;
        public List<double> Value;

        /// <summary>
        /// Starts with one channel that covers the dongle's present span and a signal bandwidth
        /// of 80 % of it, so switching on needs no new span. Without a known dongle both widths
        /// are 0.
        /// </summary>
        public ChannelPowerInfo(TSADongleInfo _TSADongle)
        {
            Enable = false;
            SeriesIndex = 0;
            ChannelNumber = ChannelPowerFunction.ChannelNumber[0];
            rbwFactor = 0;
            Coordinate = new List<int>();
            Value = new List<double>();

            ulong span = 0;
            if (Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
            {
                span = Convert.ToUInt64(_TSADongle.TSA2012Para.Step) * (_TSADongle.TSA2012Para.Points - 1);
            }
            else if (Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
            {
                span = _TSADongle.VSA2017Para.SpanFrequency;
            }
            ChannelBandWidth = Convert.ToUInt32(Math.Min(span / Convert.ToUInt64(ChannelNumber), uint.MaxValue));
            SignalBandWidth = ChannelBandWidth / 10 * 8;
        }
    }
}
