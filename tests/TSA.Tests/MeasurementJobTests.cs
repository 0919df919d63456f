/*
 * Start opens a session, can select the VSA2017, presses the master switch and waits for a live
 * trace; Dispose at the end of each using block ends it. Tests then set span and centre through
 * the input box, often Stop after a whole sweep so the data holds still, and check chart series,
 * readout shapes, the header, labels and dongle parameters. Series 2, 3 and 4 are the current,
 * average and max-hold traces, 5 the upper limit line and 7 the reference line, and Readout
 * searches series 9 to 28. Sweep ties checks to a finished sweep by waiting until
 * DataArrayMaxLength reaches the point count of the TSA2012 setting.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SystemFolder;
using TeeChart;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// Traces, reference line, markers, peak search, delta markers, limit lines, channel power and
    /// occupied bandwidth on a running stand-in dongle whose 1 GHz, -30 dBm tone they measure.
    /// </summary>
    public class MeasurementJobTests
    {
        /// <summary>
        /// These are indexes into btnEnter for the Enter helper; Enter(session, "Signal BW", "800",
        /// kHz), for example, presses btnEnter[2].
        /// </summary>
        private const int MHz = 1, kHz = 2;

        private static AxTeeChart.AxTChart Chart(FormSession _Session)
        {
            return _Session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
        }

        /// <summary>
        /// Copies the chart's string list into an array in index order; an empty list gives an
        /// empty array.
        /// </summary>
        private static string[] Lines(IStrings _Text)
        {
            return Enumerable.Range(0, _Text.Count).Select(i => _Text[i]).ToArray();
        }

        /// <summary>
        /// Reads each point's Y value in point order, so two series can be compared point by point.
        /// </summary>
        private static double[] Values(ISeries _Series)
        {
            return Enumerable.Range(0, _Series.Count).Select(i => _Series.get_PointValue(i)).ToArray();
        }

        /// <summary>
        /// The lines of the readout box (series 9-28) whose first line is this title; null if none.
        /// </summary>
        private static string[] Readout(FormSession _Session, string _Title)
        {
            // Range(9, 20) covers series 9 to 28, and boxes with no text are skipped.
            // FirstOrDefault yields null when no title matches, which the tests use to show that a
            // box is gone.
            return Enumerable.Range(9, 20).Select(i => Lines(Chart(_Session).Series(i).asShape.Text)).FirstOrDefault(l => l.Length > 0 && l[0] == _Title);
        }

        private static string Caption(FormSession _Session, string _Button)
        {
            // A caption holds the button name on its first line and its current setting on its
            // last. Empty entries from \r\n pairs are removed, so "Marker\r\nOn" gives "On".
            return _Session.Button("btnSecondFunction", _Button).Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Last();
        }

        /// <summary>
        /// FormSession.Enter always presses btnEnter[4], but this helper presses the unit button it
        /// is given, so "20" with MHz sets 20 MHz.
        /// </summary>
        private static void Enter(FormSession _Session, string _Button, string _Text, int _Unit)
        {
            _Session.Click("btnSecondFunction", _Button);
            _Session.Get<TextBox>("txtInput").Text = _Text;
            _Session.Get<Button[]>("btnEnter")[_Unit].PerformClick();
            _Session.Pump(50);
        }

        private static FormSession Start(bool _VSA2017 = false)
        {
            FormSession session = new FormSession(_VSA2017);
            // The VSA2017 is selected before the master click, so the run starts on it.
            if (_VSA2017)
                session.Select(FormSession.VSA2017Serial);
            session.Master.PerformClick();
            // More than 100 points on series 2 show that data is flowing before any test step.
            session.Assert_Wait(() => Chart(session).Series(2).Count > 100, "live trace");
            return session;
        }

        /// <summary>
        /// Waits for a whole TSA2012 sweep since the last launch.
        /// </summary>
        private static void Sweep(FormSession _Session)
        {
            // Get_Actual_Points turns the Points setting into a count. DataArrayMaxLength reaching
            // that count means the sweep filled every point, and the extra 100 ms lets the form
            // draw it.
            int points = (int)Protocol.TSA2012.Get_Actual_Points(_Session.Dongle.TSA2012Para.Points);
            _Session.Assert_Wait(() => _Session.Get<int>("DataArrayMaxLength") == points, "a whole sweep");
            _Session.Pump(100);
        }

        private static void Stop(FormSession _Session)
        {
            // Waiting for a whole sweep first leaves a full trace behind, which is why traces read
            // later have 401 values.
            Sweep(_Session);
            _Session.Master.PerformClick();
            // The 300 ms pause lets the stop settle before the caller reads the data.
            _Session.Pump(300);
        }

        /// <summary>
        /// Sets the span, then the centre, both in MHz.
        /// </summary>
        private static void Span_Around(FormSession _Session, string _Span, string _Centre)
        {
            // The span is entered before the centre, and each Enter first opens the input box of
            // the named button.
            _Session.Click("btnFunction", "Span");
            Enter(_Session, "Span", _Span, MHz);
            _Session.Click("btnFunction", "Frequency");
            Enter(_Session, "Center Freq", _Centre, MHz);
        }

        /// <summary>
        /// Sweeps 995 MHz to 1.015 GHz: 401 points 50 kHz apart, the tone at point 100.
        /// </summary>
        private static void Narrow_Span(FormSession _Session)
        {
            // A 20 MHz span around 1005 MHz runs from 1005 - 10 = 995 MHz to 1015 MHz. Over 400
            // gaps the step is 50 kHz, and the 1000 MHz tone sits (1000 - 995) / 0.05 = 100 points
            // in.
            Span_Around(_Session, "20", "1005");
            Sweep(_Session);
        }

        [Fact]
        public void Traces_AuxiliaryButtonsShowAndHideCurrentAverageAndMaxHold()
        {
            using (FormSession session = Start())
            {
                // Only the current trace is shown at start.
                ISeries current = Chart(session).Series(2), average = Chart(session).Series(3), max = Chart(session).Series(4);
                Assert.True(current.Active);
                Assert.False(average.Active || max.Active);
                // Each auxiliary button toggles its trace, so clicking it again later hides the
                // trace.
                session.Click("btnAuxiliaryFuction", "Average");
                session.Click("btnAuxiliaryFuction", "Max Hold");
                Assert.True(average.Active && max.Active);
                Stop(session);
                double[] raw = Values(current), hold = Values(max);
                Assert.Equal(401, Values(average).Length);
                // Max hold keeps the highest value seen at each point, so it never lies below the
                // last raw trace, and its peak holds the tone near -30 dBm.
                Assert.True(hold.Zip(raw, (h, r) => h >= r).All(b => b));
                Assert.InRange(hold.Max(), -32, -29);

                // Current and Max Hold are clicked a second time and go off; Average is not
                // clicked and stays on.
                session.Click("btnAuxiliaryFuction", "Current");
                session.Click("btnAuxiliaryFuction", "Max Hold");
                Assert.False(current.Active || max.Active);
                Assert.True(average.Active);
            }
        }

        [Fact]
        public void ReferenceLine_CapturesTheChosenTraceOntoSeries7AndExportsIt()
        {
            using (FormSession session = Start())
            {
                // Stopping first keeps series 2 still, so the capture can be compared with it
                // exactly.
                Stop(session);
                ISeries line = Chart(session).Series(7);
                session.Click("btnFunction", "Reference Line");
                // The panel and its first button share the name "Reference Line"; Caption reads
                // the button's last line, here the switch state.
                session.Click("btnSecondFunction", "Reference Line");
                Assert.Equal("On", Caption(session, "Reference Line"));
                Assert.True(line.Active);
                // The first Source click moves to Average; two more clicks come back to Current,
                // which Capture then copies.
                session.Click("btnSecondFunction", "Source");
                Assert.Equal("Average", Caption(session, "Source"));
                session.Click("btnSecondFunction", "Source");
                session.Click("btnSecondFunction", "Source");
                Assert.Equal("Current", Caption(session, "Source"));

                session.Click("btnSecondFunction", "Capture");
                double[] captured = Values(Chart(session).Series(2));
                // Series 7 must hold the same values as series 2, point for point.
                Assert.Equal(captured, Values(line));

                // The export folder is the reference-line folder plus the dongle's subfolder.
                // Single below requires it to hold exactly one .txt file.
                string folder = FoldersOperation.ReferenceLineFolderPath + FoldersOperation.Get_SubDirectory_Path(string.Empty, session.Dongle);
                // The answer is armed on a timer before the click, because the click does not
                // return until the modal dialog closes; null keeps the proposed name.
                session.Answer_File_Dialog(null);
                session.Click("btnSecondFunction", "Export");
                Assert.Equal("File has been exported!", session.Get<Label>("lblMessage").Text);
                string file = Directory.GetFiles(folder, "*.txt").Single();
                // The file holds one value per line, parsed with the invariant culture so the
                // machine's number format cannot alter them.
                Assert.Equal(captured, File.ReadAllLines(file).Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        [Fact]
        public void Markers_StepClickGoToCentreAndFollowTheirFrequencyAfterLaunch()
        {
            using (FormSession session = Start())
            {
                Narrow_Span(session);
                AxTeeChart.AxTChart chart = Chart(session);
                session.Click("btnFunction", "Marker");
                session.Click("btnSecondFunction", "Marker");
                Assert.Equal("On", Caption(session, "Marker"));
                // A marker that is turned on starts at point 0, the start of the sweep.
                Assert.Equal("Freq: 995 MHz", Readout(session, "Marker1")[1]);
                session.Click("btnSecondFunction", "Move Right");
                session.Click("btnSecondFunction", "Move Right");
                session.Click("btnSecondFunction", "Move Left");
                // Two steps right and one left leave the marker on point 1: 995 + 0.05 = 995.05
                // MHz.
                Assert.Equal("Freq: 995.05 MHz", Readout(session, "Marker1")[1]);

                // A click on the chart puts the marker on the point under the mouse.
                MethodInfo mouse = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                // OnMouseDown is protected, so it is invoked by reflection one pixel left of point
                // 100. The marker must land on point 100, the 1 GHz tone.
                mouse.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, chart.Series(2).CalcXPos(100) - 1, 100, 0) });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                Assert.Equal("Freq: 1 GHz", Readout(session, "Marker1")[1]);
                // Substring(6) drops "Ampl: " and leaves the level.
                Assert.InRange(double.Parse(Readout(session, "Marker1")[2].Substring(6)), -32, -29);
                AxTeeChart.ITChartEvents_OnGetSeriesMarkEvent mark = new AxTeeChart.ITChartEvents_OnGetSeriesMarkEvent(2, 100, string.Empty);
                // The mark handler is called directly for series 2, point 100, and must label that
                // point M1.
                session.Call("tchSpectralAnalysis_OnGetSeriesMark", chart, mark);
                Assert.Equal("M1", mark.markText);
                session.Pump(300);
                // The sub-footer's first line is checked only by its prefix, after 300 ms for the
                // chart to redraw.
                Assert.StartsWith("1,0,100|0,", chart.SubFooter.Text[0]);

                // Marker to centre sweeps again around the marker, which stays on its frequency.
                session.Click("btnSecondFunction", "Marker to Center");
                // lblSignalContent[3] now shows the marker's 1 GHz as the centre; after the new
                // sweep, the marker must still read 1 GHz.
                Assert.Equal("1GHz", session.Get<Label[]>("lblSignalContent")[3].Text);
                Sweep(session);
                Assert.Equal("Freq: 1 GHz", Readout(session, "Marker1")[1]);

                // Choosing index 1 selects Marker2, whose own switch is still off.
                session.Choose("Select Marker", 1);
                Assert.Equal("Marker2", Caption(session, "Select Marker"));
                Assert.Equal("Off", Caption(session, "Marker"));
                session.Click("btnSecondFunction", "All Markers Off");
                // All Markers Off removes the Marker1 box, so Readout finds none.
                Assert.Null(Readout(session, "Marker1"));
            }
        }

        [Fact]
        public void Markers_OnTheVSA2017ReadRealFrequenciesAndGoToCentre()
        {
            using (FormSession session = Start(true))
            {
                Span_Around(session, "20", "1005");
                session.Click("btnFunction", "Marker");
                session.Click("btnSecondFunction", "Marker");
                session.Click("btnSecondFunction", "Peak");
                // Highest Peak is clicked again on each poll until the readout shows 1 GHz, within
                // ten seconds; each Click pumps for 50 ms.
                session.Assert_Wait(() =>
                {
                    session.Click("btnSecondFunction", "Highest Peak");
                    return Readout(session, "Marker1")[1] == "Freq: 1 GHz";
                }, "marker on the tone");

                // Back leaves the Peak menu and returns to the marker buttons, where Marker to
                // Center is.
                session.Click("btnSecondFunction", "Back");
                session.Click("btnSecondFunction", "Marker to Center");
                // The VSA2017 keeps its centre in Hz, so 1 GHz is 1000000000.
                Assert.Equal(1000000000ul, session.Dongle.VSA2017Para.CenterFrequency);
                session.Pump(1000);
                // After a second of new sweeps, the marker must still read 1 GHz.
                Assert.Equal("Freq: 1 GHz", Readout(session, "Marker1")[1]);
            }
        }

        [Fact]
        public void PeakSearch_FindsHighestAndNextPeaksAndTracksThePeak()
        {
            using (FormSession session = Start())
            {
                Stop(session);
                // Get returns the form's own array, so writing into it changes the data the peak
                // search reads. The trace becomes a -90 floor with peaks at points 50 (-40), 100
                // (-20) and 150 (-35) and a dip at point 200.
                double[] raw = session.Get<double[]>("dblRawData");
                for (int i = 0; i < 401; i++)
                    raw[i] = -90;
                raw[50] = -40;
                raw[100] = -20;
                raw[150] = -35;
                raw[200] = -80;
                session.Click("btnFunction", "Marker");
                session.Click("btnSecondFunction", "Marker");
                session.Click("btnSecondFunction", "Peak");
                Func<string> ampl = () => Readout(session, "Marker1")[2];
                session.Click("btnSecondFunction", "Highest Peak");
                // Highest Peak finds point 100, at -20.
                Assert.Equal("Ampl: -20", ampl());
                session.Click("btnSecondFunction", "Next Peak Left");
                Assert.Equal("Ampl: -40", ampl());
                // Only the floor lies left of point 50, so a second Next Peak Left leaves the
                // marker on -40.
                session.Click("btnSecondFunction", "Next Peak Left");
                Assert.Equal("Ampl: -40", ampl());
                // Two steps right go from point 50 to 100 to 150, ending on -35.
                session.Click("btnSecondFunction", "Next Peak Right");
                session.Click("btnSecondFunction", "Next Peak Right");
                Assert.Equal("Ampl: -35", ampl());

                // Tracking moves the marker onto the tone of each new sweep.
                session.Choose("Tracking", 1);
                Assert.Equal("Peak", Caption(session, "Tracking"));
                // The master switch starts the dongle again, so a real sweep replaces the written
                // buffer, and tracking moves the marker onto the tone.
                session.Master.PerformClick();
                Sweep(session);
                Assert.Equal("Freq: 1.00075 GHz", Readout(session, "Marker1")[1]);
            }
        }

        [Fact]
        public void DeltaMarkers_ShowEndMinusStart()
        {
            using (FormSession session = Start())
            {
                Narrow_Span(session);
                // Stopping after the narrow sweep keeps the raw data still for the amplitudes
                // compared below.
                Stop(session);
                session.Click("btnFunction", "Marker");
                session.Click("btnSecondFunction", "Marker");
                // Marker2 is selected, turned on, then moved three points right of Marker1, which
                // is at point 0.
                session.Choose("Select Marker", 1);
                session.Click("btnSecondFunction", "Marker");
                for (int i = 0; i < 3; i++)
                    session.Click("btnSecondFunction", "Move Right");
                // The array is read after the moves, so the expected difference uses the same
                // stopped data.
                double[] raw = session.Get<double[]>("dblRawData");

                session.Click("btnFunction", "Delta Marker");
                session.Click("btnSecondFunction", "Delta 1");
                // Delta 1 shows end minus start: 3 × 50 kHz = 150 kHz, with the amplitude raw[3] -
                // raw[0] written with at most two decimals.
                Assert.Equal(new[] { "Marker2 - Marker1", "Freq: 150kHz", "Ampl: " + (raw[3] - raw[0]).ToString("0.##") }, Readout(session, "Marker2 - Marker1"));
                // Making Marker2 the start and Marker1 the end renames the box and turns the
                // frequency into -150 kHz.
                session.Choose("Delta 1 Start", 1);
                session.Choose("Delta 1 End", 0);
                Assert.Equal("Freq: -150kHz", Readout(session, "Marker1 - Marker2")[1]);
                // A second Delta 1 click switches the delta off and removes its box.
                session.Click("btnSecondFunction", "Delta 1");
                Assert.Null(Readout(session, "Marker1 - Marker2"));
            }
        }

        /// <summary>
        /// Loads a one-value file through the dialog as the upper line and checks in Upper mode.
        /// </summary>
        private static void Load_Upper_Limit(FormSession _Session, string _Value)
        {
            // A fresh GUID name keeps the file apart from others in the temp folder; its one line
            // holds the limit level.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(file, _Value + "\n");
            _Session.Click("btnFunction", "Limit Line");
            _Session.Click("btnSecondFunction", "Limit Line");
            _Session.Click("btnSecondFunction", "Upper Limit");
            // The dialog answer is armed before Load Upper opens the modal dialog.
            _Session.Answer_File_Dialog(file);
            _Session.Click("btnSecondFunction", "Load Upper");
            // The file is deleted right after loading, so the checks that follow rely on what the
            // form loaded.
            File.Delete(file);
            _Session.Click("btnSecondFunction", "Detect Mode");
        }

        [Fact]
        public void LimitLine_LoadedUpperLineFailsAtTheToneInTheHeaderUntilCleared()
        {
            using (FormSession session = Start())
            {
                Load_Upper_Limit(session, "-50");
                Assert.Equal("Limit line has been loaded!", session.Get<Label>("lblMessage").Text);
                Assert.True(Chart(session).Series(5).Active);
                // The single value in the file fills all 401 points of series 5 with -50.
                Assert.Equal(Enumerable.Repeat(-50d, 401), Values(Chart(session).Series(5)));
                Assert.Equal("Upper", Caption(session, "Detect Mode"));

                IStrings header = Chart(session).Header.Text;
                // The -30 dBm tone lies above the -50 line, so the header gets one failure line
                // with the frequency and the level.
                session.Assert_Wait(() => header.Count == 1, "limit line failure");
                Assert.StartsWith("Limit line fail: 1.00075GHz  -30.7", header[0]);

                // The alarm that ships beside the program loops from the next failure until the
                // alarm is cleared, and the form keeps answering meanwhile.
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "alarm.wav")));
                // Player is a private static field of Common.Function, read by reflection to see
                // whether a sound is playing.
                FieldInfo player = typeof(Common.Function).GetField("Player", BindingFlags.Static | BindingFlags.NonPublic);
                session.Click("btnSecondFunction", "Alarm Sound");
                // The form's flag and the player must both be set before the dongle is stopped.
                session.Assert_Wait(() => session.Get<bool>("bAlarmSoundRunning") && player.GetValue(null) != null, "alarm sound");
                Stop(session);
                // One Clear Alarm click must empty the header and clear both the flag and the
                // player.
                session.Click("btnSecondFunction", "Clear Alarm");
                Assert.Equal(0, header.Count);
                Assert.False(session.Get<bool>("bAlarmSoundRunning"));
                Assert.Null(player.GetValue(null));

                // Switching Limit Line off hides series 5 and resets Upper Limit to Off.
                session.Click("btnSecondFunction", "Limit Line");
                Assert.False(Chart(session).Series(5).Active);
                Assert.Equal("Off", Caption(session, "Upper Limit"));
            }
        }

        [Fact]
        public void LimitLine_OnTheVSA2017AutoStopStopsTheDongleOnAFailure()
        {
            using (FormSession session = Start(true))
            {
                Load_Upper_Limit(session, "-50");
                // Auto Stop is switched on after the line is loaded, so the next failure stops the
                // VSA2017.
                session.Click("btnSecondFunction", "Auto Stop");
                Assert.Equal("On", Caption(session, "Auto Stop"));
                IStrings header = Chart(session).Header.Text;
                // The wait ends once a failure line is shown and bit 0x8000 of ptlMode is clear;
                // the master caption must then return to Run.
                session.Assert_Wait(() => header.Count == 1 && (session.Dongle.VSA2017Para.ptlMode & 0x8000) == 0, "auto-stop");
                session.Assert_Wait(() => session.Master.Text == "Run", "the master caption");
                // The pattern accepts any frequency of 999.x MHz and a level beginning with -3 and
                // a digit.
                Assert.Matches(@"^Limit line fail: 999\.\d+MHz  -3\d", header[0]);
                ISeries trace = Chart(session).Series(2);
                // Each poll takes two snapshots 1.5 seconds apart, and equal ones mean no new data
                // arrived; only a few such polls fit in the ten seconds.
                session.Assert_Wait(() =>
                {
                    double[] before = Values(trace);
                    session.Pump(1500);
                    return before.SequenceEqual(Values(trace));
                }, "the trace stands still");
            }
        }

        [Fact]
        public void ChannelPower_SetsTheSpanAndReadsThePowerOfEachChannel()
        {
            using (FormSession session = Start())
            {
                Narrow_Span(session);
                // The centre moves to 1000 MHz, the tone's frequency.
                Enter(session, "Center Freq", "1000", MHz);
                session.Click("btnFunction", "Channel Power");
                session.Click("btnSecondFunction", "Channel Power");
                Enter(session, "Channel BW", "10", MHz);
                Enter(session, "Signal BW", "8", MHz);
                // Choice 1 gives three channels: 3 × 10 MHz = 30 MHz around 1 GHz, so 985 MHz to
                // 1.015 GHz, as lblSignalContent 1 to 4 show.
                session.Choose("Channels", 1);
                Assert.Equal(new[] { "985MHz", "1.015GHz", "1GHz", "30MHz" }, Enumerable.Range(1, 4).Select(i => session.Get<Label[]>("lblSignalContent")[i].Text));
                Sweep(session);
                session.Pump(200);

                AxTeeChart.AxTChart chart = Chart(session);
                // Among all series, the circle shapes carry the channel names CH-1, CH0 and CH1 as
                // their first text line.
                Assert.Equal(new[] { "CH-1", "CH0", "CH1" }, Enumerable.Range(0, chart.SeriesCount).Where(i => chart.Series(i).asShape.Style == EShapeStyle.chasCircle).Select(i => chart.Series(i).asShape.Text[0]));
                // Substring(3) drops a three-character prefix from the readout's second line and
                // leaves the power.
                Func<string, double> power = name => double.Parse(Readout(session, name)[1].Substring(3));
                // Channel0 holds the tone, near -30 dBm, while its neighbours read between -80 and
                // -60.
                Assert.InRange(power("Channel0"), -31, -29);
                Assert.InRange(power("Channel-1"), -80, -60);
                Assert.InRange(power("Channel1"), -80, -60);
            }
        }

        [Fact]
        public void ChannelPower_OnTheVSA2017ARefusedSpanLeavesTheSweepAsItWas()
        {
            using (FormSession session = Start(true))
            {
                Span_Around(session, "10", "1000");
                Func<ulong[]> sweep = () =>
                {
                    DongleParameter.VSA2017ParameterInfo para = session.Dongle.VSA2017Para;
                    // Together these six fields describe the sweep, so comparing all of them shows
                    // whether anything moved.
                    return new[] { para.StartFrequency, para.CenterFrequency, para.SpanFrequency, para.ptlFrequency, para.ptlStepFrequency, para.ptlPoints };
                };
                ulong[] before = sweep();
                Assert.Equal(1000000000ul, before[1]);

                // The channel bandwidth of the full span at the start does not fit around 1 GHz.
                session.Click("btnFunction", "Channel Power");
                // With the default channel bandwidth the request fails, shows the error and must
                // leave every field as it was.
                session.Click("btnSecondFunction", "Channel Power");
                Assert.Equal("Channel power parameter error happened!", session.Get<Label>("lblMessage").Text);
                Assert.Equal(before, sweep());

                // A 1 MHz channel with an 800 kHz signal, entered with the kHz button, fits; three
                // channels then give a 3 MHz span around 1 GHz.
                Enter(session, "Channel BW", "1", MHz);
                Enter(session, "Signal BW", "800", kHz);
                session.Choose("Channels", 1);
                Assert.Equal("On", Caption(session, "Channel Power"));
                Assert.Equal(new[] { 1000000000ul, 3000000ul }, new[] { session.Dongle.VSA2017Para.CenterFrequency, session.Dongle.VSA2017Para.SpanFrequency });
            }
        }

        [Fact]
        public void OccupiedBandwidth_MarksTheBandHoldingTheRatioOfThePower()
        {
            using (FormSession session = Start())
            {
                Narrow_Span(session);
                session.Click("btnFunction", "OBW");
                session.Click("btnSecondFunction", "OBW");
                Assert.Equal("On", Caption(session, "OBW"));
                Sweep(session);
                AxTeeChart.AxTChart chart = Chart(session);
                // Series 9 holds the OBW readout as a single line.
                Func<string> obw = () => Lines(chart.Series(9).asShape.Text).Single();
                string narrow = obw();
                Assert.Matches(@"^OBW: \d+(\.\d+)?kHz$", narrow);
                // The last two series are the band edges; their X0 must lie in 90 to 100 and in
                // 100 to 110, on either side of point 100, where the tone sits.
                Assert.InRange(chart.Series(chart.SeriesCount - 1).asShape.X0, 90, 100);
                Assert.InRange(chart.Series(chart.SeriesCount - 2).asShape.X0, 100, 110);

                // FormSession.Enter presses button 4 and applies 99 as typed; the next sweep must
                // then report a wider band than before.
                session.Enter("Ratio (%)", "99");
                Sweep(session);
                // Substring(5) drops "OBW: ", and the unit is removed before the two widths are
                // compared.
                Assert.True(double.Parse(obw().Substring(5).Replace("kHz", "")) > double.Parse(narrow.Substring(5).Replace("kHz", "")));
            }
        }
    }
}
