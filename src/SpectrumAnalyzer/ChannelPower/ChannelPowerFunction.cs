using DongleParameter;
using System;
using System.Collections.Generic;

namespace SpectrumAnalyzer.ChannelPower
{
    public static class ChannelPowerFunction
    {
        // Channel counts offered; the readout layout handles 1, 3, 5 and 7 channels.
        public static readonly int[] ChannelNumber = { 1, 3, 5, 7 };

        public static ChannelPowerInfo ChannelPower = new ChannelPowerInfo(new TSADongleInfo());

        /// <summary>
        /// Clears the channel areas and results; the settings stay.
        /// </summary>
        public static void ChannelPower_Variable_Initialize(ChannelPowerInfo _ChannelPower)
        {
            _ChannelPower.Coordinate.Clear();
            _ChannelPower.Value.Clear();
        }

        /// <summary>
        /// Channel power can be laid out only when it is on, the channel is wider than the signal
        /// and the span is exactly the channel bandwidth times the channel count, e.g. 3 channels
        /// of 1 MHz need a 3 MHz span.
        /// </summary>
        public static bool IsChannelPowerValid(ulong _SpanFrequency, ChannelPowerInfo _ChannelPower)
        {
            return _ChannelPower.Enable
                && _ChannelPower.ChannelBandWidth > _ChannelPower.SignalBandWidth
                && _SpanFrequency == Convert.ToUInt64(_ChannelPower.ChannelBandWidth) * Convert.ToUInt64(_ChannelPower.ChannelNumber);
        }

        /// <summary>
        /// Each point reads the power inside one RBW while points are one step apart, so summing
        /// points counts the power RBW/step times; this is that excess in dB, e.g. RBW 30 kHz at a
        /// 3 kHz step gives 10 dB.
        /// </summary>
        public static double Return_RBW_Factor(double _rbw, double _step)
        {
            return 10d * Math.Log10(_rbw / _step);
        }

        /// <summary>
        /// For each channel (Coordinate pair 2k, 2k+1, both ends included) sums the points as
        /// linear power less rbwFactor and stores the total in dB; e.g. three points of -10 dB with
        /// a factor of 0 give 10 log10(0.3) = -5.23 dB.
        /// </summary>
        public static void Calculate_ChannelPower(ChannelPowerInfo _ChannelPower, double[] _rawData)
        {
            // A new list replaces the old one, so the display thread never reads a half-filled
            // list.
            List<double> value = new List<double>();
            for (int k = 0; k < _ChannelPower.Coordinate.Count / 2; k++)
            {
                double power = 0;
                for (int a = _ChannelPower.Coordinate[2 * k]; a <= _ChannelPower.Coordinate[2 * k + 1]; a++)
                {
                    power += Math.Pow(10, (_rawData[a] - _ChannelPower.rbwFactor) / 10);
                }
                value.Add(10d * Math.Log10(power));
            }
            _ChannelPower.Value = value;
        }
    }
}
