using DeviceManagement;
using System;
using System.Collections.Generic;

namespace DongleParameter
{
    /// <summary>
    /// Frequency, RBW, sweep time and amplitude rules of the TSA2012 model. Frequencies are in Hz.
    /// TSA2012ParameterInfo.StartFrequency is stored in units of 10 Hz, so callers pass it
    /// multiplied by 10 and store the result divided by 10; Step is stored in Hz.
    /// </summary>
    public static class TSA2012
    {
        /// <summary>
        /// Lowest and highest frequency of each model, in SpectrumAnalyzer.Model.ModelType order
        /// (serial characters 2-4: 418, 518, 618, 818, 218).
        /// </summary>
        private static readonly ulong[][] Bands =
        {
            new ulong[] { 1000000, 4000000000 },    // TSA4G1
            new ulong[] { 1000000, 5000000000 },    // TSA5G1
            new ulong[] { 1000000, 6000000000 },    // TSA6G1
            new ulong[] { 1000000, 8000000000 },    // TSA8G1
            new ulong[] { 1000000, 12500000000 }    // TSA12G5
        };

        /// <summary>
        /// Band of the selected dongle: [0] lowest, [1] highest frequency in Hz.
        /// </summary>
        public static ulong[] FrequencyBand = Bands[0];

        /// <summary>
        /// The unit StartFrequency is stored in; a start frequency is always a multiple of it.
        /// </summary>
        private const ulong StartResolution = 10;
        private const ulong StepMinValue = 100;

        /// <summary>
        /// [0] points of a normal sweep, [1] points of a fast scan.
        /// </summary>
        public static readonly uint[] ScanningPoints = { 401, 101 };

        /// <summary>
        /// Choices of the RBW combo box; index 0 lets Return_RBW_Index pick the RBW from the step.
        /// </summary>
        public static readonly string[] ResolutionBandWidth = { "Auto", "3kHz", "10kHz", "30kHz", "100kHz", "300kHz", "1MHz", "3MHz" };
        private static readonly ulong[] RBWValue = { 0, 3000, 10000, 30000, 100000, 300000, 1000000, 3000000 };

        /// <summary>
        /// Equivalent noise bandwidth of the RBW filter relative to its 3 dB bandwidth (Gaussian).
        /// </summary>
        private const double NoiseBandwidthFactor = 1.065;

        /// <summary>
        /// Choices of the sweep time combo box; the index is what the dongle receives.
        /// </summary>
        public static readonly string[] SweepTime = { "Auto", "100ms", "200ms", "500ms", "1s", "2s", "5s" };

        /// <summary>
        /// Reference levels in the selected amplitude unit, indexed by TSA2012Para.Amplitude.
        /// </summary>
        public static List<double> AmplitudeArray = new List<double>();

        // The dongle's reference levels run down from the top level in 10 dB steps. Models that
        // reach above 6 GHz take 10 dB less at the top.
        private const double ReferenceLevelTopValue = 10;
        private const double ReferenceLevelTopValueAbove6GHz = 0;
        private const ulong ReferenceLevelBandLimit = 6000000000;
        private const int ReferenceLevelCount = 8;
        private const int DefaultAmplitudeIndex = 1;
        private const double ExternalAttenuatorValue = 30;

        /// <summary>
        /// Picks the band of the model named by the serial number; an unknown model gets the first
        /// band.
        /// </summary>
        public static ulong[] Frequency_Band_Initialize(string _SerialNumber)
        {
            int model = Array.IndexOf(SpectrumAnalyzer.Model.ModelType, SpectrumAnalyzer.Model.Return_Device_Model(_SerialNumber));
            return (model >= 0 && model < Bands.Length) ? Bands[model] : Bands[0];
        }

        /// <summary>
        /// Makes start, stop, centre, span and step agree for the given points and band. What is
        /// kept depends on which input is set: a non-zero centre keeps the centre (with the given
        /// span, or the current one when span is UInt64.MaxValue or UInt32.MaxValue); otherwise a
        /// non-zero stop keeps the start and sets the stop; otherwise a given span keeps the
        /// current centre; otherwise start, step and points are only checked. The step is rounded
        /// to whole Hz, the span is step × (points - 1), the sweep is kept inside the band and the
        /// start is rounded down to 10 Hz. Every by-ref value then holds what is applied.
        /// </summary>
        public static void Calculate_Frequency(ref ulong _StartFrequency, ref ulong _StopFrequency, ref ulong _CenterFrequency,
            ref ulong _SpanFrequency, ref ulong _Step, ref uint _Points, ulong[] _FrequencyBand)
        {
            long min = (long)_FrequencyBand[0];
            long max = (long)_FrequencyBand[1];
            long gaps = (long)_Points - 1;
            bool spanGiven = _SpanFrequency != ulong.MaxValue && _SpanFrequency != uint.MaxValue;

            long start = (long)_StartFrequency;
            long span = (long)_Step * gaps;
            long center = -1;

            if (_CenterFrequency != 0)
            {
                center = (long)_CenterFrequency;
                if (spanGiven)
                    span = (long)_SpanFrequency;
            }
            else if (_StopFrequency != 0)
            {
                span = (long)_StopFrequency - start;
            }
            else if (spanGiven)
            {
                center = start + span / 2;
                span = (long)_SpanFrequency;
            }

            // Round the step to the nearest Hz, no finer than StepMinValue and no wider than the band.
            long step = Math.Max((long)StepMinValue, (span + gaps / 2) / gaps);
            step = Math.Min(step, (max - min) / gaps);
            span = step * gaps;

            if (center >= 0)
                start = center - span / 2;
            start = Math.Min(Math.Max(start, min), max - span);
            start -= start % (long)StartResolution;

            _StartFrequency = (ulong)start;
            _StopFrequency = (ulong)(start + span);
            _CenterFrequency = (ulong)(start + span / 2);
            _SpanFrequency = (ulong)span;
            _Step = (ulong)step;
        }

        public static uint Return_Points(bool _FastScan)
        {
            return _FastScan ? ScanningPoints[1] : ScanningPoints[0];
        }

        public static bool IsFastScan(uint _Points)
        {
            return _Points == ScanningPoints[1];
        }

        /// <summary>
        /// Index into the RBW values. With "Auto" selected, the narrowest RBW not below the step
        /// is taken (the widest when the step is wider than every RBW).
        /// </summary>
        public static int Return_RBW_Index(TSADongleInfo _TSADongle)
        {
            int index = (int)_TSADongle.TSA2012Para.ResolutionBandWidth;
            if (index != 0)
                return index;

            for (int i = 1; i < RBWValue.Length; i++)
            {
                if (RBWValue[i] >= _TSADongle.TSA2012Para.Step)
                    return i;
            }
            return RBWValue.Length - 1;
        }

        /// <summary>
        /// RBW in Hz. _NoiseBandwidth gives the equivalent noise bandwidth used for power sums
        /// (channel power, occupied bandwidth) instead of the 3 dB bandwidth shown to the user.
        /// </summary>
        public static ulong Return_RBW_Value(int _RBWIndex, bool _NoiseBandwidth)
        {
            if (_NoiseBandwidth)
                return (ulong)Math.Round(RBWValue[_RBWIndex] * NoiseBandwidthFactor);
            return RBWValue[_RBWIndex];
        }

        /// <summary>
        /// The dongle's reference levels in dBm for the band, top first.
        /// </summary>
        private static double[] Return_Reference_Levels(ulong[] _FrequencyBand)
        {
            double top = _FrequencyBand[1] > ReferenceLevelBandLimit ? ReferenceLevelTopValueAbove6GHz : ReferenceLevelTopValue;
            double[] levels = new double[ReferenceLevelCount];
            for (int i = 0; i < levels.Length; i++)
                levels[i] = top - 10 * i;
            return levels;
        }

        /// <summary>
        /// Reference levels as shown: the dongle's levels converted to the selected unit (with the
        /// antenna factor) and raised by the external attenuator when it is on.
        /// </summary>
        public static List<double> Make_Amplitude_Array(TSADongleInfo _TSADongle, ulong[] _FrequencyBand)
        {
            double offset = Unit.UnitConversion.Amplitude_Unit_Conversion(_TSADongle.TSA2012Para.AmplitudeUnitIndex, _TSADongle.TSA2012Para.AntennaFactor);
            if (_TSADongle.TSA2012Para.ExternalAttenuator)
                offset += ExternalAttenuatorValue;

            List<double> amplitudes = new List<double>();
            foreach (double level in Return_Reference_Levels(_FrequencyBand))
                amplitudes.Add(level + offset);
            return amplitudes;
        }

        /// <summary>
        /// Keeps the amplitude index inside AmplitudeArray.
        /// </summary>
        public static void Adjust_Amplitude_Index(ref TSADongleInfo _TSADongle)
        {
            _TSADongle.TSA2012Para.Amplitude = Math.Max(0, Math.Min(_TSADongle.TSA2012Para.Amplitude, AmplitudeArray.Count - 1));
        }

        /// <summary>
        /// The dongle's reference level in dBm, before unit conversion and external attenuator.
        /// </summary>
        public static double Return_Amplitude_Value(TSADongleInfo _TSADongle)
        {
            return Return_Reference_Levels(FrequencyBand)[_TSADongle.TSA2012Para.Amplitude];
        }

        /// <summary>
        /// Factory settings: the model's whole band with normal points, auto RBW, auto sweep time,
        /// the second reference level (0 dBm up to 6 GHz) in dBm, stopped. The band tables of the selected dongle are left
        /// as they are.
        /// </summary>
        public static void Set_Default_Value(ref TSADongleInfo _TSADongle, USBDongleInfo _USBDongleInfo)
        {
            _TSADongle.USBDongleInfo = _USBDongleInfo;

            ulong[] band = Frequency_Band_Initialize(_USBDongleInfo.SerialNumber);
            ulong start = band[0];
            ulong stop = band[1];
            ulong center = 0;
            ulong span = ulong.MaxValue;
            ulong step = 0;
            uint points = ScanningPoints[0];
            Calculate_Frequency(ref start, ref stop, ref center, ref span, ref step, ref points, band);

            _TSADongle.TSA2012Para = new TSA2012ParameterInfo(Convert.ToUInt32(start / StartResolution), Convert.ToUInt32(step), 0, points,
                DefaultAmplitudeIndex, 0, false, 0, 0);
        }
    }
}
