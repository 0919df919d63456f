using System;
using System.Numerics;

namespace DSP
{
    /// <summary>
    /// Signal processing for the VSA2017 IQ stream: the FFT spectrum, analog demodulation
    /// (AM, FM, PM) and the digital demodulation views (phase estimate, EVM).
    /// </summary>
    public static class VSA2017
    {
        /// <summary>
        /// The form sets this to 10^7 / (µs per division), the +-Hz range of its FM axis: a tenth
        /// of the sample rate, as a division is a hundred samples. FM output in Hz = phase step
        /// per sample / 2pi * sample rate = phase step / 2pi * 10 * this value.
        /// </summary>
        public static double CoefficientOfFMDemodulation = 10000;

        /// <summary>
        /// 31-tap Hamming-windowed sinc low-pass, cut-off at 0.1 of the sample rate, unity gain
        /// at DC so AM levels keep their scale.
        /// </summary>
        public static double[] AnalogDemodulationFIRCoefficient = Make_Lowpass_FIR(31, 0.1);

        // Largest samples-per-symbol that Calculate_EVM looks for.
        private const int MaxSamplesPerSymbol = 32;

        /// <summary>
        /// Window for the FFT. Parameter p gives a Hann window over the first N/p samples (zeros
        /// after it), so the RBW is p times that of the full-length window: about
        /// 1.5 * p * sampleRate / N (noise bandwidth). The window sums to 1, so a tone of
        /// amplitude A reads |X| = A whatever the RBW.
        /// </summary>
        public static double[] Make_FFT_FIR(double _WindowParameter)
        {
            int n = DongleParameter.VSA2017.FFTCaculationPoints;
            int length = Math.Max(2, (int)Math.Round(n / Math.Max(1.0, _WindowParameter)));
            double[] window = new double[n];
            double sum = 0;
            for (int i = 0; i < length; i++)
            {
                window[i] = 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / (length - 1));
                sum += window[i];
            }
            for (int i = 0; i < length; i++)
            {
                window[i] /= sum;
            }
            return window;
        }

        /// <summary>
        /// Radix-2 FFT of the first _Points values (a power of two). Bin k is k * sampleRate /
        /// _Points in plain DFT order: positive frequencies from index 0 up, negative ones from
        /// the top down.
        /// </summary>
        public static Complex[] FFT_Formula(Complex[] _Input, int _Points)
        {
            Complex[] x = new Complex[_Points];
            int bits = 0;
            while ((1 << bits) < _Points)
            {
                bits++;
            }
            for (int i = 0; i < _Points; i++)
            {
                int r = 0;
                for (int b = 0; b < bits; b++)
                {
                    r |= ((i >> b) & 1) << (bits - 1 - b);
                }
                x[r] = _Input[i];
            }
            for (int size = 2; size <= _Points; size <<= 1)
            {
                Complex step = Complex.FromPolarCoordinates(1, -2 * Math.PI / size);
                for (int start = 0; start < _Points; start += size)
                {
                    Complex w = Complex.One;
                    for (int k = 0; k < size / 2; k++)
                    {
                        Complex even = x[start + k];
                        Complex odd = w * x[start + k + size / 2];
                        x[start + k] = even + odd;
                        x[start + k + size / 2] = even - odd;
                        w *= step;
                    }
                }
            }
            return x;
        }

        /// <summary>
        /// Rotates each (I, Q) sample by -_Phase degrees into the given arrays. They are written
        /// in place, not replaced, because the form keeps them pinned.
        /// </summary>
        public static void Make_IQ_Dephasing(short[] _I, short[] _Q, int _Points, double _Phase, ref double[] _IShift, ref double[] _QShift)
        {
            double c = Math.Cos(_Phase * Math.PI / 180);
            double s = Math.Sin(_Phase * Math.PI / 180);
            for (int i = 0; i < _Points; i++)
            {
                _IShift[i] = _I[i] * c + _Q[i] * s;
                _QShift[i] = _Q[i] * c - _I[i] * s;
            }
        }

        /// <summary>
        /// AM: magnitude in IQ units. FM: phase step per sample scaled by
        /// CoefficientOfFMDemodulation. PM: phase in degrees, -180 to 180.
        /// </summary>
        public static double[] Excute_Analog_Demodulation(DongleParameter.VSA2017.DemodulationMode _Mode, double[] _I, double[] _Q, int _Points)
        {
            double[] result = new double[_Points];
            for (int i = 0; i < _Points; i++)
            {
                if (_Mode == DongleParameter.VSA2017.DemodulationMode.AM)
                {
                    result[i] = Math.Sqrt(_I[i] * _I[i] + _Q[i] * _Q[i]);
                }
                else if (_Mode == DongleParameter.VSA2017.DemodulationMode.PM)
                {
                    result[i] = Math.Atan2(_Q[i], _I[i]) * 180 / Math.PI;
                }
                else if (i > 0)
                {
                    // arg(z[i] * conj(z[i-1]))
                    double re = _I[i] * _I[i - 1] + _Q[i] * _Q[i - 1];
                    double im = _Q[i] * _I[i - 1] - _I[i] * _Q[i - 1];
                    result[i] = Math.Atan2(im, re) / (2 * Math.PI) * 10 * CoefficientOfFMDemodulation;
                }
            }
            if (_Mode == DongleParameter.VSA2017.DemodulationMode.FM && _Points > 1)
            {
                result[0] = result[1];
            }
            return result;
        }

        /// <summary>
        /// Filters _Data with the taps, centred so the output keeps the input's length and has no
        /// delay; samples beyond either end repeat the end value.
        /// </summary>
        public static double[] Excute_FIR_Module(double[] _Coefficient, int _Taps, double[] _Data, int _Points)
        {
            double[] result = new double[_Points];
            int half = _Taps / 2;
            for (int i = 0; i < _Points; i++)
            {
                double sum = 0;
                for (int k = 0; k < _Taps; k++)
                {
                    int j = Math.Min(_Points - 1, Math.Max(0, i + half - k));
                    sum += _Coefficient[k] * _Data[j];
                }
                result[i] = sum;
            }
            return result;
        }

        /// <summary>
        /// Carrier phase in degrees for Make_IQ_Dephasing: the M-th power of the symbol samples
        /// (M = constellation order) removes the data, leaving M times the phase offset from the
        /// ideal points. The symbol timing is the offset within a symbol where that is strongest.
        /// </summary>
        public static double Get_Phase_Of_Digital_Demodulation(DongleParameter.VSA2017.DemodulationMode _Mode, short[] _I, short[] _Q, int _Points, int _SamplesPerSymbol)
        {
            Complex[] z = new Complex[_Points];
            for (int i = 0; i < _Points; i++)
            {
                z[i] = new Complex(_I[i], _Q[i]);
            }
            int order;
            double offset;
            Constellation(_Mode, out order, out offset);
            int sps = Math.Max(1, _SamplesPerSymbol);
            Complex power = Complex.Zero;
            double best = -1;
            for (int t = 0; t < sps; t++)
            {
                Complex sum;
                double metric = Symbol_Clustering(z, _Points, order, t, sps, out sum);
                if (metric > best)
                {
                    best = metric;
                    power = sum;
                }
            }
            return (power.Phase / order - offset) * 180 / Math.PI;
        }

        /// <summary>
        /// EVM of the dephased samples. The samples per symbol and the symbol timing are found
        /// from the samples (where they sit closest to the ideal points). At each symbol sample
        /// _PointVisible is true and _EVM holds the length of the error vector to the nearest
        /// ideal point; _EVMAverage holds, at every sample, the reference radius (mean symbol
        /// magnitude). _EVM / _EVMAverage * 100 is the EVM in percent.
        /// </summary>
        public static void Calculate_EVM(DongleParameter.VSA2017.DemodulationMode _Mode, double[] _I, double[] _Q, int _Points, ref double[] _EVM, ref bool[] _PointVisible, ref double[] _EVMAverage)
        {
            Complex[] z = new Complex[_Points];
            for (int i = 0; i < _Points; i++)
            {
                z[i] = new Complex(_I[i], _Q[i]);
            }
            int order;
            double offset;
            Constellation(_Mode, out order, out offset);

            // Smallest error over every spacing and offset, then the smallest spacing close to it
            // (multiples of the true spacing fit as well; transition samples and a timing half a
            // symbol off do not).
            int maxSps = Math.Max(1, Math.Min(MaxSamplesPerSymbol, _Points / 4));
            double[,] error = new double[maxSps + 1, maxSps];
            double best = double.MaxValue;
            for (int s = 1; s <= maxSps; s++)
            {
                for (int t = 0; t < s; t++)
                {
                    error[s, t] = Symbol_Error(z, _Points, order, offset, t, s);
                    best = Math.Min(best, error[s, t]);
                }
            }
            int sps = 0;
            int start = 0;
            for (int s = 1; s <= maxSps && sps == 0; s++)
            {
                for (int t = 0; t < s; t++)
                {
                    if (error[s, t] <= 1.5 * best + 0.01 && (sps == 0 || error[s, t] < error[s, start]))
                    {
                        sps = s;
                        start = t;
                    }
                }
            }

            double radius = 0;
            int count = 0;
            for (int i = start; i < _Points; i += sps)
            {
                radius += z[i].Magnitude;
                count++;
            }
            radius = count > 0 ? radius / count : 0;

            double sector = 2 * Math.PI / order;
            for (int i = 0; i < _EVM.Length; i++)
            {
                _PointVisible[i] = false;
                _EVM[i] = 0;
            }
            for (int i = 0; i < _Points; i++)
            {
                _EVMAverage[i] = radius;
                if (i >= start && (i - start) % sps == 0)
                {
                    double k = Math.Round((z[i].Phase - offset) / sector);
                    Complex ideal = Complex.FromPolarCoordinates(radius, offset + k * sector);
                    _EVM[i] = (z[i] - ideal).Magnitude;
                    _PointVisible[i] = true;
                }
            }
        }

        /// <summary>
        /// Constellation order M and the angle of the first ideal point (radians).
        /// </summary>
        private static void Constellation(DongleParameter.VSA2017.DemodulationMode _Mode, out int _Order, out double _Offset)
        {
            _Offset = 0;
            if (_Mode == DongleParameter.VSA2017.DemodulationMode.BPSK)
            {
                _Order = 2;
            }
            else if (_Mode == DongleParameter.VSA2017.DemodulationMode._8PSK)
            {
                _Order = 8;
            }
            else
            {
                // QPSK points sit on the diagonals; MSK and GMSK phases at the symbol instants
                // step by 90 degrees from 0.
                _Order = 4;
                if (_Mode == DongleParameter.VSA2017.DemodulationMode.QPSK)
                {
                    _Offset = Math.PI / 4;
                }
            }
        }

        /// <summary>
        /// Mean distance of the samples _Start, _Start + _Step, ... to the nearest ideal point on
        /// the circle of their mean magnitude, relative to that magnitude.
        /// </summary>
        private static double Symbol_Error(Complex[] _Z, int _Points, int _Order, double _Offset, int _Start, int _Step)
        {
            double radius = 0;
            int count = 0;
            for (int i = _Start; i < _Points; i += _Step)
            {
                radius += _Z[i].Magnitude;
                count++;
            }
            if (radius == 0)
            {
                return 0;
            }
            radius /= count;
            double sector = 2 * Math.PI / _Order;
            double sum = 0;
            for (int i = _Start; i < _Points; i += _Step)
            {
                double k = Math.Round((_Z[i].Phase - _Offset) / sector);
                sum += (_Z[i] - Complex.FromPolarCoordinates(radius, _Offset + k * sector)).Magnitude;
            }
            return sum / count / radius;
        }

        /// <summary>
        /// How well the samples _Start, _Start + _Step, ... sit on one rotated M-point
        /// constellation of one radius: |sum of z^M| / sum of |z|^M (phases) times
        /// mean(|z|)^2 / mean(|z|^2) (magnitudes); 1 when they all do. _Sum returns sum of z^M.
        /// </summary>
        private static double Symbol_Clustering(Complex[] _Z, int _Points, int _Order, int _Start, int _Step, out Complex _Sum)
        {
            _Sum = Complex.Zero;
            double total = 0;
            double magnitude = 0;
            double square = 0;
            int count = 0;
            for (int i = _Start; i < _Points; i += _Step)
            {
                Complex p = _Z[i];
                for (int m = 1; m < _Order; m++)
                {
                    p *= _Z[i];
                }
                _Sum += p;
                total += p.Magnitude;
                magnitude += _Z[i].Magnitude;
                square += _Z[i].Magnitude * _Z[i].Magnitude;
                count++;
            }
            return total > 0 ? _Sum.Magnitude / total * magnitude * magnitude / (count * square) : 0;
        }

        private static double[] Make_Lowpass_FIR(int _Taps, double _Cutoff)
        {
            double[] taps = new double[_Taps];
            double sum = 0;
            for (int i = 0; i < _Taps; i++)
            {
                double m = i - (_Taps - 1) / 2.0;
                double sinc = m == 0 ? 2 * _Cutoff : Math.Sin(2 * Math.PI * _Cutoff * m) / (Math.PI * m);
                taps[i] = sinc * (0.54 - 0.46 * Math.Cos(2 * Math.PI * i / (_Taps - 1)));
                sum += taps[i];
            }
            for (int i = 0; i < _Taps; i++)
            {
                taps[i] /= sum;
            }
            return taps;
        }
    }
}
