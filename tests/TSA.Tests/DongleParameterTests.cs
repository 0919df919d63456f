/*
 * Checks the frequency arithmetic of the TSA2012 and VSA2017 parameter classes without a form or a
 * device. The TSA2012 tests pass start, stop, centre, span, step and points by ref to
 * Calculate_Frequency with the band of a serial, then check the values written back; each test's
 * setup shows which value is taken as the input. The VSA2017 tests build a default dongle with
 * New_VSA2017, change one value, call Set_Parameter_from_Frequency naming what changed, and check
 * the derived values. The last test checks the bit arithmetic of Return_Final_Mode.
 */
using System;
using DeviceManagement;
using DongleParameter;
using Xunit;

namespace TSA.Tests
{
    public class DongleParameterTests
    {
        /// <summary>
        /// The band of this serial; the edge test expects it to end at 4 GHz.
        /// </summary>
        private static readonly ulong[] Band4GHz = DongleParameter.TSA2012.Frequency_Band_Initialize("AB418ABCDE");

        [Fact]
        public void TSA2012_Centre_And_Span_Give_Start_Step_And_Stop()
        {
            ulong start = 1000000000, stop = 0, centre = 1000000000, span = 10000000, step = 1000;
            uint points = 401;
            DongleParameter.TSA2012.Calculate_Frequency(ref start, ref stop, ref centre, ref span, ref step, ref points, Band4GHz);

            // Centre 1 GHz and span 10 MHz give start = 1e9 − 5e6 = 995 MHz, stop 1005 MHz and
            // step 10e6 / 400 = 25 kHz. The step of 1000 passed in is replaced.
            Assert.Equal(995000000UL, start);
            Assert.Equal(1005000000UL, stop);
            Assert.Equal(1000000000UL, centre);
            Assert.Equal(10000000UL, span);
            Assert.Equal(25000UL, step);
            Assert.Equal(401U, points);
        }

        [Fact]
        public void TSA2012_Centre_Near_The_Band_Edge_Moves_So_The_Sweep_Stays_In_The_Band()
        {
            ulong start = 1000000000, stop = 0, centre = 3999000000, span = 10000000, step = 1000;
            uint points = 401;
            DongleParameter.TSA2012.Calculate_Frequency(ref start, ref stop, ref centre, ref span, ref step, ref points, Band4GHz);

            // Centre 3999 MHz with a 10 MHz span would end at 4004 MHz, past the top. The sweep is
            // moved down to 3990–4000 MHz and the centre to 3995 MHz.
            Assert.Equal(4000000000UL, stop);
            Assert.Equal(3990000000UL, start);
            Assert.Equal(3995000000UL, centre);
        }

        [Fact]
        public void TSA2012_Span_Entry_Keeps_The_Centre_And_Rounds_To_Whole_Steps()
        {
            // Stored sweep: 995 MHz + 400 × 25 kHz, centre 1 GHz.
            ulong start = 995000000, stop = 0, centre = 0, span = 1000001, step = 25000;
            uint points = 401;
            DongleParameter.TSA2012.Calculate_Frequency(ref start, ref stop, ref centre, ref span, ref step, ref points, Band4GHz);

            // A span of 1000001 is rounded down to 1000000, a whole 400 steps of 2500 Hz. Start is
            // then 1e9 − 500000 = 999.5 MHz.
            Assert.Equal(1000000UL, span);
            Assert.Equal(2500UL, step);
            Assert.Equal(1000000000UL, centre);
            Assert.Equal(999500000UL, start);
        }

        [Fact]
        public void TSA2012_Fast_Scan_Points_Keep_Centre_And_Span()
        {
            // The fast-scan point count replaces the 401 used by the other tests.
            uint points = DongleParameter.TSA2012.Return_Points(true);
            ulong start = 995000000, stop = 0, centre = 1000000000, span = 10000000, step = 25000;
            DongleParameter.TSA2012.Calculate_Frequency(ref start, ref stop, ref centre, ref span, ref step, ref points, Band4GHz);

            Assert.True(DongleParameter.TSA2012.IsFastScan(points));
            Assert.Equal(995000000UL, start);
            Assert.Equal(10000000UL, span);
            // Step is span / (points − 1) in integer division, while start and span are kept.
            Assert.Equal(10000000UL / (points - 1), step);
        }

        [Fact]
        public void TSA2012_Default_Sweep_Covers_The_Band_Of_The_Serial_Number()
        {
            TSADongleInfo dongle = new TSADongleInfo();
            // A zero handle and zero IDs are enough here, since only the serial is used to pick
            // the band.
            DongleParameter.TSA2012.Set_Default_Value(ref dongle, new USBDongleInfo(IntPtr.Zero, "AB218ABCDE", 0, 0));

            // StartFrequency is scaled by 10 to compare it with the band values.
            ulong start = (ulong)dongle.TSA2012Para.StartFrequency * 10;
            ulong stop = start + (ulong)dongle.TSA2012Para.Step * (dongle.TSA2012Para.Points - 1);
            Assert.Equal(12500000000UL, DongleParameter.TSA2012.Frequency_Band_Initialize("AB218ABCDE")[1]);
            Assert.Equal(DongleParameter.TSA2012.Frequency_Band_Initialize("AB218ABCDE")[0], start);
            // Stop is start + step × (points − 1), and it may fall up to 10 MHz below the 12.5 GHz
            // top of the band.
            Assert.InRange(stop, 12490000000UL, 12500000000UL);
        }

        private static TSADongleInfo New_VSA2017()
        {
            TSADongleInfo dongle = new TSADongleInfo();
            DongleParameter.VSA2017.Set_Default_Value(ref dongle, dongle.USBDongleInfo);
            return dongle;
        }

        [Fact]
        public void VSA2017_Default_Is_The_Full_Span_Swept()
        {
            TSADongleInfo dongle = New_VSA2017();

            Assert.Equal(DongleParameter.VSA2017.FullSpanFrequencyMinValue, dongle.VSA2017Para.StartFrequency);
            // The default sweep runs from the full-span minimum to the maximum in PLL mode.
            Assert.Equal(DongleParameter.VSA2017.FrequencyMaxValue, dongle.VSA2017Para.StartFrequency + dongle.VSA2017Para.SpanFrequency);
            Assert.Equal(DongleParameter.VSA2017.DongleWorkingMode.PLL, DongleParameter.VSA2017.Get_Dongle_Working_Mode(dongle));
            Assert.InRange(DongleParameter.VSA2017.Get_Points(dongle), 2, (int)DongleParameter.VSA2017.PointsMaxValue);
        }

        [Fact]
        public void VSA2017_Start_And_Centre_Are_Derived_From_Each_Other_Within_Range()
        {
            TSADongleInfo dongle = New_VSA2017();
            dongle.VSA2017Para.SpanFrequency = 100000000;

            dongle.VSA2017Para.CenterFrequency = 2000000000;
            DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref dongle, DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq);
            // Centre 2 GHz with a 100 MHz span gives start 1950 MHz; start 1 GHz gives centre 1050
            // MHz.
            Assert.Equal(1950000000UL, dongle.VSA2017Para.StartFrequency);

            dongle.VSA2017Para.StartFrequency = 1000000000;
            DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref dongle, DongleParameter.VSA2017.UpdatedFrequencyType.StartFreq);
            Assert.Equal(1050000000UL, dongle.VSA2017Para.CenterFrequency);

            // A centre too close to the top is moved down so the sweep ends at the maximum.
            dongle.VSA2017Para.CenterFrequency = DongleParameter.VSA2017.FrequencyMaxValue - 10000000;
            DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref dongle, DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq);
            // Centre max − 10 MHz would end the sweep at max + 40 MHz, so the centre moves to max
            // − 50 MHz and start + span = max.
            Assert.Equal(DongleParameter.VSA2017.FrequencyMaxValue - 50000000, dongle.VSA2017Para.CenterFrequency);
            Assert.Equal(DongleParameter.VSA2017.FrequencyMaxValue, dongle.VSA2017Para.StartFrequency + dongle.VSA2017Para.SpanFrequency);
        }

        [Fact]
        public void VSA2017_Demodulation_Sets_The_Span_From_The_Symbol_Rate_And_Locks_It()
        {
            TSADongleInfo dongle = New_VSA2017();
            // The span can be edited while demodulation is off.
            Assert.True(DongleParameter.VSA2017.CanModifySpanOrNot(dongle));

            dongle.VSA2017Para.DemodulationMode = Convert.ToByte(DongleParameter.VSA2017.DemodulationMode.AM);
            dongle.VSA2017Para.SymbolRate = DongleParameter.VSA2017.DefaultSampleRateOfAnalogDemodulation;
            dongle.VSA2017Para.SamplesDividedBySymbol = 1;
            dongle.VSA2017Para.CenterFrequency = 100000000;
            // In AM at one sample a symbol the span becomes the symbol rate, is locked and
            // switches the dongle to FFT mode; start is the centre minus half the span.
            DongleParameter.VSA2017.Set_Parameter_from_Frequency(ref dongle, DongleParameter.VSA2017.UpdatedFrequencyType.CenterFreq);

            Assert.False(DongleParameter.VSA2017.CanModifySpanOrNot(dongle));
            Assert.Equal(DongleParameter.VSA2017.DefaultSampleRateOfAnalogDemodulation, dongle.VSA2017Para.SpanFrequency);
            Assert.Equal(DongleParameter.VSA2017.DongleWorkingMode.FFT, DongleParameter.VSA2017.Get_Dongle_Working_Mode(dongle));
            Assert.Equal(100000000UL - dongle.VSA2017Para.SpanFrequency / 2, dongle.VSA2017Para.StartFrequency);
        }

        [Fact]
        public void VSA2017_Detector_Change_Changes_Only_The_Detector_Bits_Of_The_Mode()
        {
            TSADongleInfo dongle = New_VSA2017();
            // The top bit is set on the default mode, and dataMode keeps only the bits under
            // 0x600.
            ushort running = (ushort)(dongle.VSA2017Para.ptlMode | 0x8000);
            ushort dataMode = (ushort)(running & 0x600);

            // Choosing detector 0x3000 keeps bit 15, puts 0x3000 in the 0x7000 field and leaves
            // every other bit as it was.
            ushort max = DongleParameter.VSA2017.Return_Final_Mode(running, 0x3000, dataMode, false);
            Assert.Equal(0x8000, max & 0x8000);
            Assert.Equal(0x3000, max & 0x7000);
            Assert.Equal(running & ~0x7000, max & ~0x7000);

            // Choosing the same detector again gives the same mode, so no command is sent.
            Assert.Equal(max, DongleParameter.VSA2017.Return_Final_Mode(max, 0x3000, (ushort)(max & 0x600), false));
        }
    }
}
