using System;

namespace Unit
{
    /// <summary>
    /// Frequencies are kept in Hz and times in microseconds; amplitudes in dBm plus an offset
    /// for the unit shown.
    /// </summary>
    public static class UnitConversion
    {
        /// <summary>
        /// Index i is the unit of Enter button i. Larger units come first: a caption is matched by
        /// the first unit it contains, and "GHz" also contains "Hz".
        /// </summary>
        public static readonly string[] FrequencyUnit = { "GHz", "MHz", "kHz", "Hz" };

        /// <summary>
        /// Index i is the unit of Enter button i. "s" comes first: a caption is matched by the
        /// last unit it contains, and "ms" also contains "s".
        /// </summary>
        public static readonly string[] TimeUnit = { "s", "ms", "us" };

        private static readonly double[] FrequencyFactor = { 1e9, 1e6, 1e3, 1 };

        private static readonly double[] TimeFactor = { 1e6, 1e3, 1 };

        /// <summary>
        /// Indexed by AmplitudeUnitIndex; Amplitude_Unit_Conversion gives the offset from dBm.
        /// </summary>
        public static readonly string[] AmplitudeUnit = { "dBm", "dBmV", "dBuV", "dBuV/m" };

        public static readonly string[] AntennaFactorUnit = { "dB/m" };

        public static readonly string[] AntennaGainUnit = { "dBi" };

        public static readonly string[] GainUnit = { "dB" };

        /// <summary>
        /// Value to add to a level in dBm to show it in AmplitudeUnit[_UnitIndex], in a 50 ohm
        /// system: 0 dBm = 46.99 dBmV = 106.99 dBuV; the field strength adds the antenna factor.
        /// </summary>
        public static double Amplitude_Unit_Conversion(int _UnitIndex, double _AntennaFactor)
        {
            double dBuV = 10 * Math.Log10(50) + 90;
            switch (_UnitIndex)
            {
                case 1:
                    return dBuV - 60;
                case 2:
                    return dBuV;
                case 3:
                    return dBuV + _AntennaFactor;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Antenna factor (dB/m) and antenna gain (dBi) at a frequency in Hz are tied by
        /// AF = 20 log10(f in MHz) - G - 29.79 (50 ohm). The one passed as double.MaxValue is
        /// worked out from the other.
        /// </summary>
        public static void Calculate_Antenna_Parameter(ref double _AntennaFactor, ref double _AntennaGain, ulong _Frequency)
        {
            double sum = 20 * Math.Log10(_Frequency / 1e6) - 29.79;
            if (_AntennaFactor == double.MaxValue)
            {
                _AntennaFactor = sum - _AntennaGain;
            }
            else
            {
                _AntennaGain = sum - _AntennaFactor;
            }
        }

        /// <summary>
        /// The largest unit that keeps the value at 1 or more, e.g. 2.4e9 Hz gives "GHz" and
        /// 250000 us gives "ms".
        /// </summary>
        public static string ReturnPerfertUnit(CustomizeButtons.SecondFunctionButtonInfo.Unit _TypeOfUnit, double _Value)
        {
            string[] units = FrequencyUnit;
            double[] factors = FrequencyFactor;
            if (_TypeOfUnit == CustomizeButtons.SecondFunctionButtonInfo.Unit.Time)
            {
                units = TimeUnit;
                factors = TimeFactor;
            }
            for (int i = 0; i < factors.Length - 1; i++)
            {
                if (Math.Abs(_Value) >= factors[i])
                {
                    return units[i];
                }
            }
            return units[units.Length - 1];
        }

        /// <summary>
        /// A value in Hz or us expressed in the given unit, e.g. (2.4e9, "GHz") gives 2.4.
        /// </summary>
        public static double ReturnValueWithUnit(double _Value, string _Unit)
        {
            return _Value / Return_Factor(_Unit);
        }

        /// <summary>
        /// A value in the given unit brought to Hz or us, e.g. (2.4, "GHz") gives 2.4e9.
        /// </summary>
        public static double ReturnValueWithoutUnit(double _Value, string _Unit)
        {
            return _Value * Return_Factor(_Unit);
        }

        /// <summary>
        /// An unknown unit counts as 1.
        /// </summary>
        private static double Return_Factor(string _Unit)
        {
            int i = Array.IndexOf(FrequencyUnit, _Unit);
            if (i >= 0)
            {
                return FrequencyFactor[i];
            }
            i = Array.IndexOf(TimeUnit, _Unit);
            if (i >= 0)
            {
                return TimeFactor[i];
            }
            return 1;
        }
    }
}
