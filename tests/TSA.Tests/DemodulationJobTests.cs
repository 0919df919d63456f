using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The VSA2017 demodulation views, drawn from the stand-in dongle's stream: in a demodulation
    /// mode it sends the baseband IQ of an AM/FM/PM tone (amplitude 3162, AM depth 0.5, FM
    /// deviation a twentieth of the sample rate, PM deviation 1 rad) or of random symbols.
    /// </summary>
    public class DemodulationJobTests
    {
        /// <summary>
        /// Peak amplitude of the streamed signal; most range checks are fractions of it. For
        /// example, an AM envelope of depth 0.5 spans 1581 to 4743, and it is checked as 0.4 to 1.6
        /// times 3162.
        /// </summary>
        private const double Amplitude = 3162;
        /// <summary>
        /// Indexes into the btnEnter unit keys that Enter presses: 1 is used with millisecond
        /// entries and 2 with kHz entries.
        /// </summary>
        private const int Milliseconds = 1, kHz = 2;

        /// <summary>
        /// Creates the session, selects the VSA2017 serial and presses the master switch once, so
        /// the stream is already running when a test picks its mode.
        /// </summary>
        private static FormSession Start()
        {
            FormSession session = new FormSession(true);
            session.Select(FormSession.VSA2017Serial);
            session.Master.PerformClick();
            return session;
        }

        private static void Mode(FormSession _Session, string _Panel, string _Mode)
        {
            // Opens a function panel by its caption and presses a mode button in it; pressing the
            // mode that is already active switches demodulation off, as the end of the first test
            // shows.
            _Session.Click("btnFunction", _Panel);
            _Session.Click("btnSecondFunction", _Mode);
        }

        /// <summary>
        /// Picks a chart in the Demod Setup panel.
        /// </summary>
        private static void Show(FormSession _Session, int _Chart)
        {
            // Demod Setup is reopened each time because Mode leaves another panel showing. Which
            // chart an index brings up depends on the mode: 1 is the demodulated trace in analog
            // modes but the IQ phase-shift view under BPSK, while 2, 3 and 4 bring up the EVM, eye
            // and constellation charts.
            _Session.Click("btnFunction", "Demod Setup");
            _Session.Choose("Chart", _Chart);
        }

        private static void Enter(FormSession _Session, string _Button, string _Text, int _Unit)
        {
            // Presses the setup button, types the value into the shared input box and presses the
            // unit key at the given index. The pump lets the form apply the value before the
            // caller reads it back.
            _Session.Click("btnSecondFunction", _Button);
            _Session.Get<TextBox>("txtInput").Text = _Text;
            _Session.Get<Button[]>("btnEnter")[_Unit].PerformClick();
            _Session.Pump(50);
        }

        private static AxTeeChart.AxTChart Chart(FormSession _Session, string _Name)
        {
            return _Session.Get<AxTeeChart.AxTChart>(_Name);
        }

        private static double[] Values(FormSession _Session, string _Chart, int _Series)
        {
            TeeChart.ISeries series = Chart(_Session, _Chart).Series(_Series);
            // Reads the point values in index order from 0 to Count - 1; an empty series gives an
            // empty array.
            return Enumerable.Range(0, series.Count).Select(series.get_PointValue).ToArray();
        }

        private static bool Within(double[] _Values, double _Min, double _Max)
        {
            // The length check makes an empty, not yet drawn series fail, so Assert_Wait keeps
            // polling instead of passing on no data.
            return _Values.Length > 0 && _Values.All(v => v >= _Min && v <= _Max);
        }

        /// <summary>
        /// Whether the chart is the one on top of the display.
        /// </summary>
        private static bool Front(FormSession _Session, string _Chart)
        {
            Control chart = Chart(_Session, _Chart);
            // The charts sit in nested containers, so a chart counts as on top only if it is first
            // in its parent's z-order and that parent is first in its own parent's.
            return chart.Parent.Controls.GetChildIndex(chart) == 0 && chart.Parent.Parent.Controls.GetChildIndex(chart.Parent) == 0;
        }

        private static string Value(FormSession _Session, string _Button)
        {
            // A caption holds the label and the state on separate lines; the last piece after
            // splitting on CR and LF is the state, such as "On" or "1ms".
            return _Session.Button("btnSecondFunction", _Button).Text.Split('\r', '\n').Last();
        }

        private static string Sent(string _Name)
        {
            // Each line of command.txt is a name and a value split by ';', and the value of the
            // first line with a matching name is returned; First throws if no line matches.
            return File.ReadAllLines(SystemFolder.FoldersOperation.MasterFolderPath + "\\command.txt").Select(l => l.Split(';')).First(l => l[0] == _Name)[1];
        }

        /// <summary>
        /// The EVM in percent of the marked symbol, as the EVM chart's readout shows it.
        /// </summary>
        private static double EVM_Readout(FormSession _Session)
        {
            TeeChart.IStrings text = Chart(_Session, "tchEVM").Series(2).asShape.Text;
            // The readout is the text of shape series 2, and its second line is parsed after
            // dropping three leading characters and a trailing '%'. With fewer than two lines the
            // result is NaN, and because NaN < 1 is false the waiting asserts keep polling.
            return text.Count < 2 ? double.NaN : double.Parse(text[1].Substring(3).TrimEnd('%'));
        }

        [Fact]
        public void DemodulationModes_DrawTheStreamInTheirViews()
        {
            using (FormSession session = Start())
            {
                Mode(session, "Analog Demod", "AM");
                // Turning on AM sets the caption to On, puts the demodulation entry of DongleMode
                // in the first signal label and brings the raw IQ chart to the front.
                Assert.Equal("On", Value(session, "AM"));
                Assert.Equal(Common.Constant.DongleMode[2], session.Get<Label[]>("lblSignalContent")[0].Text);
                Assert.True(Front(session, "tchIQRawData"));
                // The Max check above 1.4 times the amplitude makes sure the envelope really
                // swings, not just a flat carrier that stays inside the band.
                session.Assert_Wait(() => Within(Values(session, "tchIQRawData", 0), 0.4 * Amplitude, 1.6 * Amplitude)
                    && Values(session, "tchIQRawData", 0).Max() > 1.4 * Amplitude, "AM envelope on I");

                // The FM trace reads the deviation in Hz: a twentieth of the 200 kHz sample rate.
                Mode(session, "Analog Demod", "FM");
                Show(session, 1);
                Assert.True(Front(session, "tchAnalogDemodulationData"));
                // The left axis is expected to top out at 20000 in FM.
                Assert.Equal(20000, Chart(session, "tchAnalogDemodulationData").Axis.Left.Maximum);
                session.Assert_Wait(() => Within(Values(session, "tchAnalogDemodulationData", 0), -11000, 11000)
                    && Values(session, "tchAnalogDemodulationData", 0).Max() > 9000, "FM deviation of 10 kHz");

                Mode(session, "Analog Demod", "PM");
                Show(session, 1);
                // A PM deviation of 1 rad is about 57.3 degrees, so the trace is held to ±62 and
                // must peak above 52.
                session.Assert_Wait(() => Within(Values(session, "tchAnalogDemodulationData", 0), -62, 62)
                    && Values(session, "tchAnalogDemodulationData", 0).Max() > 52, "PM deviation of 57 degrees");

                // QPSK: the symbols sit on the diagonals, with an EVM near zero.
                Mode(session, "PSK Demod", "QPSK");
                Show(session, 4);
                Assert.True(Front(session, "tchConstellation"));
                // A symbol of amplitude 3162 on a diagonal has |I| and |Q| of 3162/√2 ≈ 2236,
                // which is 0.707 times the amplitude and inside the 0.65 to 0.76 band. Series 1
                // must also hold 100 symbols.
                session.Assert_Wait(() => Chart(session, "tchConstellation").Series(1).Count == 100
                    && Within(Values(session, "tchConstellation", 1).Select(Math.Abs).ToArray(), 0.65 * Amplitude, 0.76 * Amplitude), "QPSK symbols");
                Show(session, 2);
                // The readout must fall below 1 percent.
                session.Assert_Wait(() => EVM_Readout(session) < 1, "EVM readout");
                Show(session, 3);
                // Series 0 of the eye must hold one 100-point trace within ±1.1 times the
                // amplitude.
                session.Assert_Wait(() => Chart(session, "tchEye").Series(0).Count == 100
                    && Within(Values(session, "tchEye", 0), -1.1 * Amplitude, 1.1 * Amplitude), "eye traces");
                // With I first rising through zero at point 50, the 800 points still hold seven
                // whole traces of 100 points after it, an I and a Q series each.
                session.Master.PerformClick();
                // This second press of the master switch stops the stream, and the pump lets the
                // last frame finish, so the refresh below works on fixed data.
                session.Pump(200);
                double[] phase = session.Get<double[]>("iPhaseShiftPoint");
                for (int j = 0; j < phase.Length; j++)
                    phase[j] = j < 50 ? -1 : 1;
                Chart(session, "tchEye").Series(13).Clear();
                session.Call("TSA2015_Refresh_Chart", session.Dongle);
                Assert.Equal(100, Chart(session, "tchEye").Series(13).Count);
                // Restarts the stream stopped above.
                session.Master.PerformClick();

                // The active mode pressed again switches demodulation off.
                Mode(session, "PSK Demod", "QPSK");
                // The second QPSK press sets the caption to Off, and the first signal label no
                // longer shows the demodulation entry.
                Assert.Equal("Off", Value(session, "QPSK"));
                Assert.NotEqual(Common.Constant.DongleMode[2], session.Get<Label[]>("lblSignalContent")[0].Text);
            }
        }

        [Fact]
        public void DigitalModes_FindTheSymbolsOfEachConstellation()
        {
            using (FormSession session = Start())
            {
                // All four modes run in one session, so each pass also checks a switch straight
                // from the previous demodulation mode.
                foreach (string[] mode in new[] { new[] { "Digital Demod", "MSK" }, new[] { "Digital Demod", "GMSK" }, new[] { "PSK Demod", "BPSK" }, new[] { "PSK Demod", "8PSK" } })
                {
                    Mode(session, mode[0], mode[1]);
                    Show(session, 2);
                    // Frames of the mode before may still be on the chart.
                    session.Pump(400);
                    // Both the 100 EVM points and a readout under 1 percent must appear before the
                    // wait ends.
                    session.Assert_Wait(() => Chart(session, "tchEVM").Series(0).Count == 100 && EVM_Readout(session) < 1, mode[1] + " EVM");
                }
            }
        }

        [Fact]
        public void DemodulationSetup_EditsReachTheDongleAndTheChartComboBringsTheChartUp()
        {
            using (FormSession session = Start())
            {
                Mode(session, "Analog Demod", "AM");
                session.Click("btnFunction", "Demod Setup");
                // One millisecond a division makes the fifth signal label read 100kHz.
                Enter(session, "Time/Div", "1", Milliseconds);
                Assert.Equal("1ms", Value(session, "Time/Div"));
                Assert.Equal("100kHz", session.Get<Label[]>("lblSignalContent")[4].Text);

                Mode(session, "PSK Demod", "BPSK");
                session.Click("btnFunction", "Demod Setup");
                // 50 kHz at 4 samples a symbol gives the 200kHz that the label shows once
                // Samples/Symbol is entered.
                Enter(session, "Symbol Rate", "50", kHz);
                Assert.Equal("400kHz", session.Get<Label[]>("lblSignalContent")[4].Text);
                session.Enter("Samples/Symbol", "4");
                session.Enter("Symbols Shown", "50");
                Assert.Equal("200kHz", session.Get<Label[]>("lblSignalContent")[4].Text);
                // The point count sent to the dongle is 200, that is 50 symbols at 4 samples each,
                // and each raw IQ frame then holds 200 samples.
                Assert.Equal("200", Sent("tx points"));
                session.Assert_Wait(() => Chart(session, "tchIQRawData").Series(0).Count == 200, "200 samples a frame");

                // A phase shift of 90 degrees turns the BPSK symbols onto Q; auto phase turns them back.
                session.Enter("Phase Shift", "90");
                // The Demod Setup panel is still open, so the combo is used directly; under BPSK
                // chart 1 is the IQ phase-shift view.
                session.Choose("Chart", 1);
                Assert.True(Front(session, "tchIQPhaseShift"));
                // Series 0 is held near zero after the 90 degree shift; after Auto Phase it is
                // series 1 that must sit near zero.
                session.Assert_Wait(() => Within(Values(session, "tchIQPhaseShift", 0), -0.1 * Amplitude, 0.1 * Amplitude), "symbols on Q");
                session.Click("btnSecondFunction", "Auto Phase");
                Assert.Equal("On", Value(session, "Auto Phase"));
                session.Assert_Wait(() => Within(Values(session, "tchIQPhaseShift", 1), -0.1 * Amplitude, 0.1 * Amplitude), "symbols on I");

                session.Choose("Chart", 3);
                Assert.True(Front(session, "tchEye"));
                // Choosing the eye chart makes its series active and the phase-shift chart's
                // series inactive.
                Assert.True(Chart(session, "tchEye").Series(0).Active);
                Assert.False(Chart(session, "tchIQPhaseShift").Series(0).Active);
            }
        }

        [Fact]
        public void SetAxis_AppliesTheEnteredAxisToTheChosenChart()
        {
            using (FormSession session = Start())
            {
                Mode(session, "PSK Demod", "QPSK");
                Show(session, 4);
                session.Click("btnSecondFunction", "Set Axis");
                // The Set Axis panel puts its own name in the corner label in place of Demod
                // Setup.
                Assert.Equal("Set Axis", session.Get<Label>("lblCornerUnit").Text);
                session.Enter("Left Max", "5000");
                session.Enter("Left Step", "1000");
                session.Enter("Left Grids", "10");
                session.Enter("Bottom Min", "-4000");
                session.Enter("Bottom Step", "2000");
                session.Enter("Bottom Grids", "4");
                session.Click("btnSecondFunction", "Apply");
                TeeChart.IAxes axes = Chart(session, "tchConstellation").Axis;
                // The unentered limits come from the step and grid count. Left min is 5000 − 1000
                // × 10 = −5000, and bottom max is −4000 + 2000 × 4 = 4000.
                Assert.Equal(new double[] { -5000, 5000, 1000, -4000, 4000, 2000 },
                    new[] { axes.Left.Minimum, axes.Left.Maximum, axes.Left.Increment, axes.Bottom.Minimum, axes.Bottom.Maximum, axes.Bottom.Increment });

                // Only the constellation's bottom axis can be set.
                session.Choose("Chart", 2);
                Assert.True(Front(session, "tchEVM"));
                // On the EVM chart the bottom-axis entries are disabled.
                Assert.False(session.Button("btnSecondFunction", "Bottom Min").Enabled);
                session.Click("btnSecondFunction", "Back");
                // Back returns to the Demod Setup panel.
                Assert.Equal("Demod Setup", session.Get<Label>("lblCornerUnit").Text);
            }
        }
    }
}
