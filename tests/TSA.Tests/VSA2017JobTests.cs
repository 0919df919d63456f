/*
 * Tests drive the spectrum-analyser form through a FormSession, click its function buttons and
 * check three things: the texts the form shows, the name;value pairs read back from command.txt
 * after each command, and the peak of the streamed trace. Start opens a session on the VSA2017
 * dongle and can press the Master button to begin sweeping. Enter, Value, Label and Sent read or
 * set one setting each. Peak pairs chart series 2 with the form's FrequencyArray. Assert_Tone
 * keeps checking that peak against an expected frequency and level. Tests built with Start(false)
 * check only labels and sent values, not the trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DongleParameter;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The VSA2017 settings, through the form: what the panel and labels show, the settings sent
    /// to the dongle (command.txt holds the last command) and the live trace it streams back.
    /// The stand-in dongle's test tone is -30 dBm at 1 GHz.
    /// </summary>
    public class VSA2017JobTests
    {
        /// <summary>
        /// These are indexes into the btnEnter button array, picked by Enter; for example, MHz
        /// selects btnEnter[1], and Plain applies the number as typed.
        /// </summary>
        private const int GHz = 0, MHz = 1, kHz = 2, Plain = 4;
        /// <summary>
        /// Sweep time takes its unit from the same btnEnter array, so Seconds and Milliseconds are
        /// indexes 0 and 1 of those buttons.
        /// </summary>
        private const int Seconds = 0, Milliseconds = 1;

        /// <summary>
        /// Only the tests that check the trace pass true, which presses Master so the dongle starts
        /// streaming; the others leave the sweep stopped and inspect settings alone.
        /// </summary>
        private static FormSession Start(bool _Run)
        {
            FormSession session = new FormSession(true);
            session.Select(FormSession.VSA2017Serial);
            if (_Run)
                session.Master.PerformClick();
            return session;
        }

        private static VSA2017ParameterInfo Para(FormSession _Session)
        {
            return _Session.Dongle.VSA2017Para;
        }

        /// <summary>
        /// A value of the command last sent to the dongle.
        /// </summary>
        private static string Sent(string _Name)
        {
            // Each line of command.txt is split on ';', and the first line whose first field
            // equals the name gives back its second field. For example, "Freq;995200000" gives
            // "995200000". A name with no line makes First throw, which fails the test.
            return File.ReadAllLines(SystemFolder.FoldersOperation.MasterFolderPath + "\\command.txt").Select(l => l.Split(';')).First(l => l[0] == _Name)[1];
        }

        private static int Sent_Mode()
        {
            // The Mode value is hex text, so "5000" becomes 0x5000; the tests mask single bit
            // groups out of it.
            return Convert.ToInt32(Sent("Mode"), 16);
        }

        /// <summary>
        /// Types the text into the input box of the button and applies it with a unit button.
        /// </summary>
        private static void Enter(FormSession _Session, string _Button, string _Text, int _Unit)
        {
            // The setting's button opens the input box; the unit button then applies the text, and
            // the 50 ms pump gives the form time to handle the click before anything is read.
            _Session.Click("btnSecondFunction", _Button);
            _Session.Get<TextBox>("txtInput").Text = _Text;
            _Session.Get<Button[]>("btnEnter")[_Unit].PerformClick();
            _Session.Pump(50);
        }

        private static string Label(FormSession _Session, int _Index)
        {
            return _Session.Get<Label[]>("lblSignalContent")[_Index].Text;
        }

        private static string Value(FormSession _Session, string _Button)
        {
            // Button texts carry the setting's name and current value on separate lines. Splitting
            // on CR and LF and taking the last piece gives the value: "Span Anchor\r\nStartFreq"
            // yields "StartFreq".
            return _Session.Button("btnSecondFunction", _Button).Text.Split('\r', '\n').Last();
        }

        private static AxTeeChart.AxTChart Chart(FormSession _Session)
        {
            return _Session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
        }

        /// <summary>
        /// Frequency (on the chart's frequency axis) and level of the highest point of the trace.
        /// </summary>
        private static double[] Peak(FormSession _Session)
        {
            TeeChart.ISeries trace = Chart(_Session).Series(2);
            List<ulong> frequencies = _Session.Get<List<ulong>>("FrequencyArray");
            // The trace and the frequency list can differ in length while a sweep is being
            // redrawn, so only indexes present in both are compared.
            int count = Math.Min(trace.Count, frequencies.Count);
            if (count == 0)
                return new[] { 0d, double.MinValue };
            // OrderByDescending is stable, so among equal levels the lowest index, and hence the
            // lowest frequency, wins.
            int peak = Enumerable.Range(0, count).OrderByDescending(i => trace.get_PointValue(i)).First();
            // FrequencyArray holds frequencies scaled by VSA2017.FrequencyResolutionRatio;
            // dividing by it gives the same units as _Frequency.
            return new[] { frequencies[peak] / (double)VSA2017.FrequencyResolutionRatio, trace.get_PointValue(peak) };
        }

        /// <summary>
        /// Waits for the live trace to show the tone at its frequency on the chart (1 GHz unless
        /// given; within 1 % of the span) and level.
        /// </summary>
        private static void Assert_Tone(FormSession _Session, double _Level, double _Frequency = 1e9)
        {
            // The span is read once, before waiting, so the tolerance stays fixed during the wait;
            // a 1 MHz span allows 10 kHz either side, and a 100 kHz span allows 1 kHz.
            double span = Para(_Session).SpanFrequency;
            _Session.Assert_Wait(() =>
            {
                double[] peak = Peak(_Session);
                return Math.Abs(peak[0] - _Frequency) <= span / 100 && Math.Abs(peak[1] - _Level) <= 3;
            }, "tone at " + _Frequency + " Hz and " + _Level);
        }

        [Fact]
        public void Frequency_CentreStartSpanAnchorAndFullSpan_ReachTheDongle()
        {
            using (FormSession session = Start(true))
            {
                Assert_Tone(session, -30);

                // The span keeps the start (the factory anchor) until the anchor is toggled.
                session.Click("btnFunction", "Span");
                Enter(session, "Span", "10", MHz);
                Assert.Equal("11MHz", Label(session, 2));
                Assert.Equal("StartFreq", Value(session, "Span Anchor"));
                session.Click("btnSecondFunction", "Span Anchor");
                Assert.Equal("CenterFreq", Value(session, "Span Anchor"));

                session.Click("btnFunction", "Frequency");
                // With a 10 MHz span now anchored on the centre, the start sent is 1000200000 −
                // 5000000 = 995200000.
                Enter(session, "Center Freq", "1.0002", GHz);
                Assert.Equal("995200000", Sent("Freq"));
                Assert_Tone(session, -30);

                // Narrowed on the centre, the span is taken by FFT.
                session.Click("btnFunction", "Span");
                Enter(session, "Span", "1", MHz);
                Assert.Equal("1.0002GHz", Label(session, 3));
                // The 1 MHz span stays centred on 1.0002 GHz, so the start is 1000200000 − 500000
                // = 999700000.
                Assert.Equal("999700000", Sent("Freq"));
                Assert.Equal("FFT", Label(session, 0));
                Assert_Tone(session, -30);

                session.Click("btnFunction", "Frequency");
                Enter(session, "Start Freq", "999.6", MHz);
                // Setting the start keeps the 1 MHz span, so the centre moves to 999.6 + 0.5 MHz =
                // 1.0001 GHz.
                Assert.Equal("1.0001GHz", Label(session, 3));
                Assert.Equal("999600000", Sent("Freq"));
                Assert_Tone(session, -30);

                session.Click("btnFunction", "Span");
                session.Click("btnSecondFunction", "Full Span");
                // Full span sends a start of 1000000 and labels the span 6GHz.
                Assert.Equal("1000000", Sent("Freq"));
                Assert.Equal("6GHz", Label(session, 2));
                Assert_Tone(session, -30);
            }
        }

        [Fact]
        public void Amplitude_ReferenceLevelUnitAntennaAndScale_SetTheAxisAndTheTrace()
        {
            using (FormSession session = Start(true))
            {
                AxTeeChart.AxTChart chart = Chart(session);
                session.Click("btnFunction", "Amplitude");
                Enter(session, "Ref Level", "-20", Plain);
                Assert.Equal("-20dBm", Label(session, 6));
                // The reference level sets the top of the chart's left axis.
                Assert.Equal(-20, chart.Axis.Left.Maximum);
                // No attenuator below -10 dBm at the mixer; the gain brings -20 dBm to full scale.
                Assert.Equal("0", Sent("attn"));
                Assert.Equal("10", Sent("vgc"));
                Assert_Tone(session, -30);

                // This is the offset between dBm and the unit at index 1. After that unit is
                // chosen, the reference, the axis top and the tone all shift by the same amount.
                double dBmV = Unit.UnitConversion.Amplitude_Unit_Conversion(1, 0);
                session.Choose("Amplitude Unit", 1);
                Assert.Equal("dBmV", Value(session, "Amplitude Unit"));
                Assert.Equal((-20 + dBmV).ToString(), Value(session, "Ref Level"));
                Assert.Equal(-20 + dBmV, chart.Axis.Left.Maximum, 6);
                Assert_Tone(session, -30 + dBmV);
                // The reference level is then given in the unit.
                Enter(session, "Ref Level", "30", Plain);
                Assert.Equal("30dBmV", Label(session, 6));
                // The 30 entered here is already in dBmV, so the axis top becomes 30 with no
                // further conversion.
                Assert.Equal(30, chart.Axis.Left.Maximum, 6);
                Assert_Tone(session, -30 + dBmV);

                // A field strength adds the antenna factor, given or worked out from the gain.
                double reference = 30 - dBmV;
                session.Choose("Amplitude Unit", 3);
                Enter(session, "Antenna Factor", "10", Plain);
                Assert.Equal(reference + Unit.UnitConversion.Amplitude_Unit_Conversion(3, 10), chart.Axis.Left.Maximum, 6);
                Assert_Tone(session, -30 + Unit.UnitConversion.Amplitude_Unit_Conversion(3, 10));
                Enter(session, "Antenna Gain", "0", Plain);
                // The factor follows from the centre frequency in MHz. For example, at 1000 MHz it
                // is 20 × 3 − 29.79 = 30.21 dB.
                double factor = 20 * Math.Log10(Para(session).CenterFrequency / 1e6) - 29.79;
                Assert.Equal(reference + Unit.UnitConversion.Amplitude_Unit_Conversion(3, factor), chart.Axis.Left.Maximum, 6);

                Enter(session, "Scale/Div (dB)", "5", Plain);
                Assert.Equal(5, chart.Axis.Left.Increment);
                // The axis keeps eight divisions below the top: 5 dB per division puts the bottom
                // 40 dB under the maximum.
                Assert.Equal(chart.Axis.Left.Maximum - 40, chart.Axis.Left.Minimum, 6);
                Enter(session, "Scale/Div (dB)", "20", Plain);
                // A 20 dB entry gives an increment of 10, so the test expects the larger value to
                // be held at 10.
                Assert.Equal(10, chart.Axis.Left.Increment);
            }
        }

        [Fact]
        public void ResolutionBandwidth_PLLFilterAndFFTWindow_ReachTheDongleAndTheLabel()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "Span");
                Enter(session, "Span", "10", MHz);
                session.Click("btnFunction", "RBW");
                Assert.Equal("30kHz", Label(session, 5));
                session.Click("btnSecondFunction", "Auto RBW");
                Assert.Equal("Off", Value(session, "Auto RBW"));
                session.Choose("RBW", 4);
                Assert.Equal("100kHz", Label(session, 5));
                // The combo index and the table index sent agree here (4 and 4), and this RBW uses
                // 401 points.
                Assert.Equal("4", Sent("rbw table index"));
                Assert.Equal("401", Sent("Point"));
                session.Click("btnSecondFunction", "Auto RBW");
                // Auto RBW at a 10 MHz span brings back table index 3 and 668 points, matching the
                // 30kHz read before it was turned off.
                Assert.Equal("3", Sent("rbw table index"));
                Assert.Equal("668", Sent("Point"));

                // Below 1 MHz of span the RBW is the FFT window's.
                session.Click("btnFunction", "Span");
                Enter(session, "Span", "1", MHz);
                session.Click("btnFunction", "RBW");
                // This captures the automatic FFT RBW, so the test can check that a manual choice
                // changes it and that Auto brings it back.
                string auto = Label(session, 5);
                session.Click("btnSecondFunction", "Auto RBW");
                session.Choose("RBW", 0);
                Assert.Equal(session.Get<ComboBox>("cboInput").Items[0], Label(session, 5));
                Assert.NotEqual(auto, Label(session, 5));
                session.Click("btnSecondFunction", "Auto RBW");
                Assert.Equal(auto, Label(session, 5));
            }
        }

        [Fact]
        public void VideoBandwidth_ChoiceAndAuto_ReachTheDongle()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "Span");
                Enter(session, "Span", "10", MHz);
                session.Click("btnFunction", "VBW");
                // At a 10 MHz span the automatic VBW is 30kHz.
                Assert.Equal("30kHz", Value(session, "VBW"));
                session.Click("btnSecondFunction", "Auto VBW");
                session.Choose("VBW", 1);
                Assert.Equal("10kHz", Value(session, "VBW"));
                // Combo index 1 is sent as table index 2, so the two numberings differ by one
                // here, unlike RBW.
                Assert.Equal("2", Sent("vbw table index"));
                session.Click("btnSecondFunction", "Auto VBW");
                Assert.Equal("30kHz", Value(session, "VBW"));
                Assert.Equal("1", Sent("vbw table index"));
            }
        }

        [Fact]
        public void Detector_ChoiceReachesTheDongle()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "Detector");
                Assert.Equal("On", Value(session, "Normal"));
                // Only the bits under 0x7000 carry the detector: Normal expects 0x5000 and Max
                // expects 0x3000.
                Assert.Equal(0x5000, Sent_Mode() & 0x7000);
                session.Click("btnSecondFunction", "Max");
                Assert.Equal("On", Value(session, "Max"));
                Assert.Equal("Off", Value(session, "Normal"));
                Assert.Equal(0x3000, Sent_Mode() & 0x7000);
            }
        }

        [Fact]
        public void SweepTime_LengthensTheSweepOnly()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "Span");
                Enter(session, "Span", "10", MHz);
                // This keeps the interval used before any sweep time is set, so the test can later
                // check that a too-short time returns to it.
                string shortest = Sent("Main Interval");
                session.Click("btnFunction", "Sweep Time");
                // 1 s over 668 points.
                Enter(session, "Sweep Time", "1", Seconds);
                // The interval is in microseconds per point. 1000000 / 668 ≈ 1497.0 is sent as
                // 1498, and 1498 × 668 = 1000664 µs, which the label shows as 1.000664s.
                Assert.Equal("1498", Sent("Main Interval"));
                Assert.Equal("1.000664s", Label(session, 7));
                Enter(session, "Sweep Time", "1", Milliseconds);
                // A 1 ms sweep is shorter than the shortest the points allow, so the interval
                // stays at the earlier value.
                Assert.Equal(shortest, Sent("Main Interval"));
            }
        }

        [Fact]
        public void Trigger_TogglesTheTriggerBit()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "Trigger");
                // Bit 0x0800 of Mode carries the trigger: it is clear by default, and each Trigger
                // click flips it.
                Assert.Equal(0, Sent_Mode() & 0x0800);
                session.Click("btnSecondFunction", "Trigger");
                Assert.Equal("On", Value(session, "Trigger"));
                Assert.Equal(0x0800, Sent_Mode() & 0x0800);
                session.Click("btnSecondFunction", "Trigger");
                Assert.Equal(0, Sent_Mode() & 0x0800);

                // A dongle that does not answer: the command stops waiting for the ack and says so.
                int dongle = session.VSA2017Dongle.Id;
                // The dongle process is suspended with SIGSTOP, so it stays alive but stops
                // answering commands.
                System.Diagnostics.Process.Start("kill", "-STOP " + dongle).WaitForExit();
                try
                {
                    session.Click("btnSecondFunction", "Trigger");
                    Assert.Equal("65535", session.Get<Label>("lblMessage").Text);
                }
                finally
                {
                    // SIGCONT is sent in finally, so the process resumes even when the assertion
                    // fails; otherwise later commands and disposing the session would meet a
                    // dongle that no longer answers.
                    System.Diagnostics.Process.Start("kill", "-CONT " + dongle).WaitForExit();
                }
            }
        }

        [Fact]
        public void IQSource_ExternalWithItsLowpassFilterAndBackToInternal()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "IQ");
                Assert.False(session.Button("btnSecondFunction", "Lowpass Filter").Enabled);
                session.Choose("IQ Source", 1);
                Assert.Equal("External IQ", Value(session, "IQ Source"));
                // External IQ sets bit 0x0100 of Mode and enables the Lowpass Filter button.
                Assert.Equal(0x0100, Sent_Mode() & 0x0100);
                session.Choose("Lowpass Filter", 10);
                Assert.Equal("5.45MHz", Value(session, "Lowpass Filter"));
                // Lowpass index 10 is shown as 5.45MHz and sent as 22.
                Assert.Equal("22", Sent("max2112 lowpass"));
                // Back to internal, the filter returns to its default.
                session.Choose("IQ Source", 0);
                Assert.Equal(0, Sent_Mode() & 0x0100);
                Assert.Equal("12", Sent("max2112 lowpass"));
                Assert.False(session.Button("btnSecondFunction", "Lowpass Filter").Enabled);
            }
        }

        [Fact]
        public void ReferenceClock_DividerReachesTheDongle()
        {
            using (FormSession session = Start(false))
            {
                session.Click("btnFunction", "Clock");
                Assert.Equal("XTAL / 1", Value(session, "Reference Clock"));
                session.Choose("Reference Clock", 1);
                Assert.Equal("XTAL / 2", Value(session, "Reference Clock"));
                // Divider index 1 is shown as XTAL / 2 and sent as 32.
                Assert.Equal("32", Sent("max2112 xtal"));
            }
        }

        [Fact]
        public void GeneralSettings_CalibrationUploadAndOffsets()
        {
            using (FormSession session = Start(true))
            {
                Label message = session.Get<Label>("lblMessage");
                List<string> messages = new List<string>();
                // Each message is collected because the upload notice is replaced right away by
                // the next one, so reading the label afterwards would miss it.
                message.TextChanged += (s, e) => messages.Add(message.Text);
                session.Click("btnSystem", "General");
                session.Click("btnSecondFunction", "Upload Cal Table");
                // No table file exists for the serial yet, so the upload reports a file error.
                Assert.Equal("file error happened!!!", message.Text);

                // The folder and the file name both use the serial's first ten characters, giving
                // Cal_<serial>_Table.txt with three values.
                string serial = FormSession.VSA2017Serial.Substring(0, 10);
                string folder = SystemFolder.FoldersOperation.CalibrationFolderPath + "\\" + serial;
                Directory.CreateDirectory(folder);
                File.WriteAllLines(folder + "\\Cal_" + serial + "_Table.txt", new[] { "12", "-34", "56" });
                try
                {
                    session.Click("btnSecondFunction", "Upload Cal Table");
                    Assert.Contains("Cal File has been uploaded!", messages);
                    // Then the sweep resumes.
                    Assert.Equal("Command succeed!", message.Text);
                    Assert_Tone(session, -30);
                }
                finally
                {
                    // The folder is deleted in finally, so a later run again starts without a
                    // table and sees the file error.
                    Directory.Delete(folder, true);
                }

                Enter(session, "Ampl Offset (dB)", "5", Plain);
                Assert.Equal("5", Value(session, "Ampl Offset (dB)"));
                // The 5 dB amplitude offset raises the displayed tone from −30 to −25 dBm.
                Assert_Tone(session, -25);
                // The dongle tunes 10 kHz higher, so the tone shows 10 kHz lower.
                Enter(session, "Freq Offset (Hz)", "10", kHz);
                Assert.Equal("10000", Value(session, "Freq Offset (Hz)"));
                session.Click("btnFunction", "Span");
                // A 100 kHz span gives Assert_Tone a 1 kHz tolerance, fine enough to tell the 10
                // kHz shift apart.
                Enter(session, "Span", "100", kHz);
                session.Click("btnFunction", "Frequency");
                Enter(session, "Center Freq", "1", GHz);
                // The start sent is the centre less half the span (1000000000 − 50000), and the
                // offset does not appear in it.
                Assert.Equal("999950000", Sent("Freq"));
                Assert_Tone(session, -25, 1e9 - 1e4);
                session.Click("btnSystem", "General");
                Enter(session, "Freq Offset (Hz)", "0", Plain);
                // With the offset back at 0, the tone returns to 1 GHz while the 5 dB amplitude
                // offset still holds.
                Assert_Tone(session, -25);
            }
        }
    }
}
