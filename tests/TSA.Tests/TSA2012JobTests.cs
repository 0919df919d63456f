/*
 * Drives the running application form through FormSession and checks each TSA2012 setting in three
 * places: on screen, in the dongle parameters and in the swept trace. Start presses Master and
 * waits for a live trace. Enter presses a soft key, types a number and presses one of the unit
 * keys. Value and Label read the results back from button text and the signal labels. Because a
 * setting change is followed by fresh sweeps, Sweep waits until a full sweep at the current point
 * count has arrived before it reads the trace. Each case disposes its session through using.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CustomizeButtons;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The TSA2012's sweep, amplitude, RBW and sweep-time panels and its density and waterfall
    /// views, on a running stand-in dongle whose 1 GHz, -30 dBm tone shows where the settings land.
    /// </summary>
    public class TSA2012JobTests
    {
        /// <summary>
        /// These are indexes into the btnEnter unit keys. AsShown (4) is the key used for plain
        /// numbers such as antenna gain and factor.
        /// </summary>
        private const int GHz = 0, MHz = 1, AsShown = 4;

        private static void Enter(FormSession _Session, string _Button, string _Text, int _Unit)
        {
            // The soft key must be pressed before typing so that the entry applies to its setting.
            // The pump afterwards lets the form handle the click.
            _Session.Click("btnSecondFunction", _Button);
            _Session.Get<TextBox>("txtInput").Text = _Text;
            _Session.Get<Button[]>("btnEnter")[_Unit].PerformClick();
            _Session.Pump(50);
        }

        private static string Value(FormSession _Session, string _Button)
        {
            // Button text is a caption line followed by the value line, so "RBW\r\n3MHz" gives
            // "3MHz". Empty entries between '\r' and '\n' are dropped first.
            return _Session.Button("btnSecondFunction", _Button).Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[1];
        }

        private static string Label(FormSession _Session, int _Index)
        {
            // As the checks below read them, indexes 1–4 show start, stop, centre and span, 5 the
            // RBW and 6 the reference level.
            return _Session.Get<Label[]>("lblSignalContent")[_Index].Text;
        }

        private static AxTeeChart.AxTChart Chart(FormSession _Session)
        {
            return _Session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
        }

        private static FormSession Start()
        {
            FormSession session = new FormSession();
            session.Master.PerformClick();
            // Series 2 is the live trace; more than 100 points shows that sweeps are arriving.
            session.Assert_Wait(() => Chart(session).Series(2).Count > 100, "live trace");
            return session;
        }

        /// <summary>
        /// The trace once a whole sweep has come since the last setting restarted the dongle.
        /// </summary>
        private static double[] Sweep(FormSession _Session)
        {
            // Get_Actual_Points turns the setting into the count the dongle delivers, for example
            // 400 into 401. DataArrayMaxLength reaching that count marks a full sweep, and the
            // extra pump lets the chart draw it.
            int points = (int)Protocol.TSA2012.Get_Actual_Points(_Session.Dongle.TSA2012Para.Points);
            _Session.Assert_Wait(() => _Session.Get<int>("DataArrayMaxLength") == points, "a whole sweep");
            _Session.Pump(100);
            TeeChart.ISeries trace = Chart(_Session).Series(2);
            return Enumerable.Range(0, trace.Count).Select(i => trace.get_PointValue(i)).ToArray();
        }

        /// <summary>
        /// The Span and Frequency menus are opened through btnFunction before each entry, because
        /// Enter only presses keys on the second row.
        /// </summary>
        private static void Centre_1GHz(FormSession _Session, string _Span)
        {
            _Session.Click("btnFunction", "Span");
            Enter(_Session, "Span", _Span, MHz);
            _Session.Click("btnFunction", "Frequency");
            Enter(_Session, "Center Freq", "1", GHz);
        }

        [Fact]
        public void Frequency_CentreStartStopAndSpanSetTheSweep()
        {
            using (FormSession session = Start())
            {
                Centre_1GHz(session, "20");
                Assert.Equal(new[] { "990MHz", "1.01GHz", "1GHz", "20MHz" }, Enumerable.Range(1, 4).Select(i => Label(session, i)));

                Enter(session, "Start Freq", "995", MHz);
                Enter(session, "Stop Freq", "1.005", GHz);
                Assert.Equal(new[] { "995MHz", "1.005GHz", "1GHz", "10MHz" }, Enumerable.Range(1, 4).Select(i => Label(session, i)));
                // Start 995 MHz and stop 1.005 GHz leave the centre at 1 GHz and the span at 10
                // MHz, and both values are stored in the dongle's start and step fields.
                Assert.Equal(99500000u, session.Dongle.TSA2012Para.StartFrequency);
                Assert.Equal(25000u, session.Dongle.TSA2012Para.Step);
                // The dongle sweeps the new range: its tone sits on the point of 1 GHz.
                double[] trace = Sweep(session);
                // 401 points over 10 MHz are 25 kHz apart, so point 200 is 995 MHz + 200 × 25 kHz
                // = 1 GHz, where the tone peaks.
                Assert.Equal(200, Array.IndexOf(trace, trace.Max()));

                // A centre past the band is moved inside it, and the box shows what was applied.
                Enter(session, "Center Freq", "4.5", GHz);
                // With the 10 MHz span kept, a 3.995 GHz centre puts the stop at 4 GHz. The typed
                // 4.5 is replaced in the box.
                Assert.Equal("3.995", session.Get<TextBox>("txtInput").Text);
                Assert.Equal("3.995GHz", Label(session, 3));
            }
        }

        [Fact]
        public void Amplitude_UnitLevelAttenuatorAndAntennaSetTheReference()
        {
            using (FormSession session = Start())
            {
                session.Click("btnFunction", "Amplitude");
                session.Choose("Amplitude Unit", 2);
                // Unit choice 2 shows dBuV, so the -30 dBm tone reads about -30 + 106.99 = 76.99,
                // inside 70–80.
                Assert.Equal("106.99dBuV", Label(session, 6));
                Assert.InRange(Sweep(session).Max(), 70d, 80d);

                session.Choose("Ref Level", 2);
                // Choice 2 stores Amplitude = 2 and lowers the reference by 10 dB to 96.99. The
                // left axis top follows it.
                Assert.Equal(2, session.Dongle.TSA2012Para.Amplitude);
                Assert.Equal("96.99dBuV", Label(session, 6));
                Assert.Equal(96.99, Chart(session).Axis.Left.Maximum, 2);

                session.Click("btnSecondFunction", "Ext Attenuator");
                Assert.Equal(AllButtons.SwitchStatusText[1], Value(session, "Ext Attenuator"));
                Assert.True(session.Dongle.TSA2012Para.ExternalAttenuator);
                // The external attenuator raises the reference by 30 dB to 126.99, and the tone to
                // about 107.
                Assert.Equal("126.99dBuV", Label(session, 6));
                Assert.InRange(Sweep(session).Max(), 100d, 110d);

                // At the 2.0005 GHz centre a gain of 0 dBi is a factor of 36.23 dB/m, which the
                // field strength adds.
                Enter(session, "Antenna Gain", "0", AsShown);
                Assert.StartsWith("36.23", Value(session, "Antenna Factor"));
                session.Choose("Amplitude Unit", 3);
                // In dBuV/m the factor is added to the reference: 126.99 + 36.23 = 163.22.
                Assert.Equal("163.22dBuV/m", Label(session, 6));
                // Entering a factor of 10 moves the gain to 26.23, so gain plus factor stays 36.23
                // at this frequency. The reference becomes 126.99 + 10 = 136.99.
                Enter(session, "Antenna Factor", "10", AsShown);
                Assert.StartsWith("26.23", Value(session, "Antenna Gain"));
                Assert.Equal("136.99dBuV/m", Label(session, 6));
            }
        }

        [Fact]
        public void RBW_ComboSetsTheBandwidthOfTheSweep()
        {
            using (FormSession session = Start())
            {
                Centre_1GHz(session, "20");
                session.Click("btnFunction", "RBW");
                // Choice 7 is 3 MHz. Over 20 MHz the 401 points are 50 kHz apart, so a 3 MHz
                // filter spreads the tone over about 60 points, more than the 40 required above
                // -60.
                session.Choose("RBW", 7);
                Assert.Equal("3MHz", Value(session, "RBW"));
                Assert.Equal("3MHz", Label(session, 5));
                Assert.True(Sweep(session).Count(v => v > -60) > 40);

                session.Choose("RBW", 1);
                // Choice 1 is 3 kHz, far below the 50 kHz point spacing, so the tone rises above
                // -60 on at most 2 points.
                Assert.Equal("3kHz", Label(session, 5));
                Assert.True(Sweep(session).Count(v => v > -60) <= 2);
            }
        }

        [Fact]
        public void SweepTime_ComboAndFastScanSetTheSweep()
        {
            using (FormSession session = Start())
            {
                session.Click("btnFunction", "Sweep Time");
                session.Choose("Sweep Time", 3);
                // The button shows the SweepTime table entry for the chosen index, and the dongle
                // stores the index itself.
                Assert.Equal(DongleParameter.TSA2012.SweepTime[3], Value(session, "Sweep Time"));
                Assert.Equal(3u, session.Dongle.TSA2012Para.SweepTime);

                // Fast scan takes fewer points over the same range.
                session.Click("btnSecondFunction", "Fast Scan");
                Assert.Equal(AllButtons.SwitchStatusText[1], Value(session, "Fast Scan"));
                // The sweep drops to 101 points instead of 401 while the centre stays at 2.0005
                // GHz. A second press restores 401.
                Assert.Equal(101, Sweep(session).Length);
                Assert.Equal("2.0005GHz", Label(session, 3));
                session.Click("btnSecondFunction", "Fast Scan");
                Assert.Equal(401, Sweep(session).Length);
            }
        }

        [Fact]
        public void Density_ShowsWhereTheTraceFallsAndKeepsItsDecay()
        {
            using (FormSession session = Start())
            {
                session.Click("btnFunction", "Amplitude");
                session.Choose("Amplitude Unit", 2);
                // Series 1 is the density grid. It takes the current dBuV reference as its axis
                // top.
                session.Click("btnAuxiliaryFuction", "Density");
                AxTeeChart.AxTChart chart = Chart(session);
                Assert.True(chart.Series(1).Active);
                Assert.Equal(106.99, chart.Axis.Left.Maximum, 2);
                // The most-hit cell is the tone's, at its level on the axis.
                session.Pump(1500);
                object grid = chart.Series(1).asColorGrid;
                // The colour grid keeps its hit weights in the non-public field Y and their levels
                // in Z, read here by reflection. Both arrays share the cell index.
                double[] hits = (double[])grid.GetType().GetField("Y", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
                double[] levels = (double[])grid.GetType().GetField("Z", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
                Assert.True(hits.Max() > 0);
                // The heaviest cell's level is the tone's, about 77 dBuV.
                Assert.InRange(levels[Array.IndexOf(hits, hits.Max())], 70d, 80d);

                session.Click("btnSystem", "General");
                // Decay is set from the General system menu and stored as an index in the dongle
                // parameters.
                session.Choose("Density Decay", 2);
                Assert.Equal(SpectrumAnalyzer.Density.DensityFunction.DensityDescription[2], Value(session, "Density Decay"));
                Assert.Equal(2, session.Dongle.TSA2012Para.DensityEscapeFactorCoefficientIndex);

                session.Click("btnAuxiliaryFuction", "Density");
                // A second press turns the grid off.
                Assert.False(chart.Series(1).Active);
            }
        }

        [Fact]
        public void Waterfall_ReplacesTheTraceWithTimedRowsAndGivesItBack()
        {
            using (FormSession session = Start())
            {
                AxTeeChart.AxTChart waterfall = session.Get<AxTeeChart.AxTChart>("tchWaterfallSpectralAnalysis");
                session.Click("btnAuxiliaryFuction", "Waterfall");
                // While it is on, waterfall series 0 replaces trace series 2.
                Assert.True(waterfall.Series(0).Active);
                Assert.False(Chart(session).Series(2).Active);
                // The time axis is labelled from the measured sweep time, newest row at the top.
                session.Assert_Wait(() => waterfall.Axis.Left.Labels.Count() == 9 && waterfall.Axis.Left.Labels[0].Text != "0", "time labels");
                Assert.Equal("0", waterfall.Axis.Left.Labels[8].Text);
                Assert.StartsWith("Ref: ", waterfall.SubHeader.Text[0]);

                // A second press hides the waterfall and brings the trace back.
                session.Click("btnAuxiliaryFuction", "Waterfall");
                Assert.False(waterfall.Series(0).Active);
                Assert.True(Chart(session).Series(2).Active);
            }
        }
    }
}
