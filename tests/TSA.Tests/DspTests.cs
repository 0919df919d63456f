/*
 * Checks the VSA2017 signal-processing routines on synthetic samples built in each test, without
 * the form. Tones and modulated IQ are made as Complex or short arrays and passed through the same
 * steps the form uses. For analog modes that is dephasing, demodulation and the FIR filter; for
 * QPSK it is phase estimation, dephasing and EVM. The results are compared with the modulation
 * values used to build the input. Ranges on filtered output skip the first and last 100 of 1000
 * samples.
 */
using System;
using System.Linq;
using System.Numerics;
using Xunit;
using Mode = DongleParameter.VSA2017.DemodulationMode;

namespace TSA.Tests
{
    public class DspTests
    {
        [Fact]
        public void FFT_Of_A_Tone_Peaks_In_Its_Bin_And_A_Wider_Window_Widens_It()
        {
            // A phase of 2π·100·i/n makes 100 whole cycles in n samples, so the tone falls exactly
            // in bin 100.
            int n = DongleParameter.VSA2017.FFTCaculationPoints;
            double[] narrow = DSP.VSA2017.Make_FFT_FIR(1);
            double[] wide = DSP.VSA2017.Make_FFT_FIR(4);
            Func<double[], double[]> spectrum = w => DSP.VSA2017.FFT_Formula(
                Enumerable.Range(0, n).Select(i => Complex.FromPolarCoordinates(1000 * w[i], 2 * Math.PI * 100 * i / n)).ToArray(), n)
                .Select(c => c.Magnitude).ToArray();
            double[] a = spectrum(narrow);
            double[] b = spectrum(wide);
            Assert.Equal(100, Array.IndexOf(a, a.Max()));
            // A tone of amplitude 1000 under the narrow window must read 1000 at zero decimal
            // places.
            Assert.Equal(1000, a.Max(), 0);
            // Bins within 3 dB of the peak: the larger window parameter gives the wider RBW.
            Assert.True(b.Count(v => v > b.Max() / Math.Sqrt(2)) > a.Count(v => v > a.Max() / Math.Sqrt(2)));
        }

        [Fact]
        public void AM_Demodulation_Recovers_The_Envelope()
        {
            int n = 1000;
            short[] i = new short[n], q = new short[n];
            for (int k = 0; k < n; k++)
            {
                // The envelope runs from 5000 to 15000 on a carrier turning 0.3 rad a sample.
                double envelope = 10000 * (1 + 0.5 * Math.Cos(2 * Math.PI * 0.01 * k));
                i[k] = (short)(envelope * Math.Cos(0.3 * k));
                q[k] = (short)(envelope * Math.Sin(0.3 * k));
            }
            double[] demod = Demodulate(Mode.AM, i, q, n);
            // Skipping 100 samples at each end keeps the edges of the FIR output out of the ±500
            // bands around 15000 and 5000.
            Assert.InRange(demod.Skip(100).Take(800).Max(), 14500, 15500);
            Assert.InRange(demod.Skip(100).Take(800).Min(), 4500, 5500);
        }

        [Fact]
        public void FM_Demodulation_Gives_The_Deviation_In_Hz()
        {
            // Sample rate 10 kHz; the form sets the coefficient to a tenth of the sample rate.
            double fs = 10000, deviation = 1000, tone = 100;
            // This is a static setting, so the value stays for later tests in the same process.
            DSP.VSA2017.CoefficientOfFMDemodulation = fs / 10;
            int n = 1000;
            short[] i = new short[n], q = new short[n];
            for (int k = 0; k < n; k++)
            {
                // A phase of (Δf/fm)·sin(2π·fm·t) has a frequency offset of Δf·cos(2π·fm·t), so
                // the output should swing ±1000 Hz.
                double phase = deviation / tone * Math.Sin(2 * Math.PI * tone * k / fs);
                i[k] = (short)(10000 * Math.Cos(phase));
                q[k] = (short)(10000 * Math.Sin(phase));
            }
            double[] demod = Demodulate(Mode.FM, i, q, n);
            Assert.InRange(demod.Skip(100).Take(800).Max(), 950, 1050);
            Assert.InRange(demod.Skip(100).Take(800).Min(), -1050, -950);
        }

        [Fact]
        public void EVM_Of_Clean_QPSK_Is_Near_Zero_And_Of_Noisy_QPSK_Is_Not()
        {
            Assert.InRange(QPSK_EVM_Percent(0), 0, 0.5);
            Assert.InRange(QPSK_EVM_Percent(800), 3, 20);
        }

        private static double[] Demodulate(Mode mode, short[] i, short[] q, int n)
        {
            double[] iShift = new double[n], qShift = new double[n];
            // A phase of 0 leaves the samples unrotated and only fills the double arrays.
            DSP.VSA2017.Make_IQ_Dephasing(i, q, n, 0, ref iShift, ref qShift);
            double[] raw = DSP.VSA2017.Excute_Analog_Demodulation(mode, iShift, qShift, n);
            // The demodulated output is filtered with the same coefficients the form uses.
            return DSP.VSA2017.Excute_FIR_Module(DSP.VSA2017.AnalogDemodulationFIRCoefficient, DSP.VSA2017.AnalogDemodulationFIRCoefficient.Length, raw, raw.Length);
        }

        // QPSK at 8 samples a symbol with straight-line transitions, rotated 30 degrees, run through
        // the capture thread's auto-phase path; returns the rms EVM in percent.
        private static double QPSK_EVM_Percent(double noise)
        {
            // 1000 samples at 8 samples a symbol cover 125 symbols. Two spare symbols keep
            // symbols[k / sps + 1] in range, since k = 999 reads index 125.
            int n = 1000, sps = 8;
            Random random = new Random(1);
            // Each point lies on a diagonal rotated by π/6, so the phase estimate has to undo 30
            // degrees.
            Complex[] symbols = Enumerable.Range(0, n / sps + 2).Select(k => Complex.FromPolarCoordinates(10000, Math.PI / 4 + Math.PI / 2 * random.Next(4) + Math.PI / 6)).ToArray();
            short[] i = new short[n], q = new short[n];
            for (int k = 0; k < n; k++)
            {
                double f = (double)(k % sps) / sps;
                Complex z = symbols[k / sps] * (1 - f) + symbols[k / sps + 1] * f;
                // Uniform noise on [−1, 1) times √3 has an rms of 1, so the argument is the rms
                // noise on each axis: 800 against 10000.
                i[k] = (short)(z.Real + noise * (random.NextDouble() * 2 - 1) * Math.Sqrt(3));
                q[k] = (short)(z.Imaginary + noise * (random.NextDouble() * 2 - 1) * Math.Sqrt(3));
            }
            double phase = DSP.VSA2017.Get_Phase_Of_Digital_Demodulation(Mode.QPSK, i, q, n, sps);
            double[] iShift = new double[n], qShift = new double[n], evm = new double[n], average = new double[n];
            bool[] visible = new bool[n];
            DSP.VSA2017.Make_IQ_Dephasing(i, q, n, phase, ref iShift, ref qShift);
            DSP.VSA2017.Calculate_EVM(Mode.QPSK, iShift, qShift, n, ref evm, ref visible, ref average);
            // Only points marked visible count, each error taken relative to the average at that
            // point.
            double[] errors = Enumerable.Range(0, n).Where(k => visible[k]).Select(k => evm[k] / average[k]).ToArray();
            // About one visible point a symbol is expected: 124 to 126.
            Assert.InRange(errors.Length, n / sps - 1, n / sps + 1);
            return Math.Sqrt(errors.Average(e => e * e)) * 100;
        }
    }
}
