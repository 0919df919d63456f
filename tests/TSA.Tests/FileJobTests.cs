/*
 * Runs the form's file jobs on the TSA2012, whose serial names the per-dongle folders: preset,
 * save config, last setting, record and hardcopy. The tests check what lands on disk and what
 * comes back into the dongle parameters and charts. Entering a span changes TSA2012Para.Step, so
 * that value serves as the mark that a load took effect. Dispose deletes the settings, record and
 * hardcopy folders after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CustomizeButtons;
using SystemFolder;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The jobs that keep files: presets, saved configurations, records and screen captures.
    /// </summary>
    public class FileJobTests : IDisposable
    {
        /// <summary>
        /// The Preset 3 button loads the Preset3 folder under this path.
        /// </summary>
        private static readonly string PresetFolder = FoldersOperation.SettingsFolderPath + FoldersOperation.PresetFolderPath + "\\" + FormSession.TSA2012Serial;

        public void Dispose()
        {
            // A preset or last setting left behind would be loaded by the next form.
            foreach (string folder in new[] { FoldersOperation.SettingsFolderPath, FoldersOperation.RecordFolderPath, FoldersOperation.HardcopyFolderPath })
                Directory.Delete(folder, true);
        }

        private static string Message(FormSession _Session)
        {
            return _Session.Get<Label>("lblMessage").Text;
        }

        private static void Save_Config(FormSession _Session, string _Folder)
        {
            _Session.Click("btnSystem", "Save Config");
            // The folder dialog is answered before it opens, then Save writes into that folder.
            _Session.Answer_Folder_Dialog(_Folder);
            _Session.Click("btnSecondFunction", "Save");
        }

        private static uint Enter_Span(FormSession _Session, string _GHz)
        {
            _Session.Click("btnFunction", "Span");
            _Session.Enter("Span", _GHz);
            // Returns the step, which changes with the span.
            return _Session.Dongle.TSA2012Para.Step;
        }

        private static void Press(FormSession _Session, string _Button)
        {
            // The record panel shows its buttons greyed out, so they are pressed through their handler.
            _Session.Call("btnSecondFunction_Click", _Session.Button("btnSecondFunction", _Button), EventArgs.Empty);
            _Session.Pump(50);
        }

        private static string Caption(FormSession _Session, string _Button)
        {
            return _Session.Button("btnSecondFunction", _Button).Text.Split('\r', '\n').Last();
        }

        [Fact]
        public void Preset_LoadsTheSavedPresetOrFolderAndTheFactoryDefault()
        {
            using (FormSession session = new FormSession())
            {
                uint factory = session.Dongle.TSA2012Para.Step;
                uint saved = Enter_Span(session, "0.1");
                Assert.NotEqual(factory, saved);
                // Saves with every part switched on; the load below reports four files for it.
                Save_Config(session, PresetFolder + "\\Preset3");

                Assert.NotEqual(saved, Enter_Span(session, "0.2"));
                session.Click("btnSystem", "Preset");
                session.Click("btnSecondFunction", "Preset 3");
                Assert.Equal(saved, session.Dongle.TSA2012Para.Step);
                Assert.Equal("Loaded 4 file(s) successfully!", Message(session));

                Assert.NotEqual(saved, Enter_Span(session, "0.2"));
                session.Click("btnSystem", "Preset");
                // Load Folder takes its folder from the dialog answer given just before.
                session.Answer_Folder_Dialog(PresetFolder + "\\Preset3");
                session.Click("btnSecondFunction", "Load Folder");
                Assert.Equal(saved, session.Dongle.TSA2012Para.Step);

                session.Click("btnSecondFunction", "Factory Default");
                // Factory Default restores the step read when the form opened.
                Assert.Equal(factory, session.Dongle.TSA2012Para.Step);
            }
        }

        [Fact]
        public void LastSetting_IsSavedAndLoadedWhenSwitchingDongles()
        {
            using (FormSession session = new FormSession(true))
            {
                session.Click("btnFunction", "Marker");
                session.Click("btnSecondFunction", "Marker");
                Assert.Equal("On", Caption(session, "Marker"));
                session.Click("btnSystem", "Preset");
                session.Click("btnSecondFunction", "Last Setting");
                Assert.Equal("On", Caption(session, "Last Setting"));

                // Switching resets the markers; only the last setting brings them back.
                session.Select(FormSession.VSA2017Serial);
                session.Select(FormSession.TSA2012Serial);
                Assert.Equal("On", Caption(session, "Last Setting"));
                session.Click("btnFunction", "Marker");
                Assert.Equal("On", Caption(session, "Marker"));

                session.Click("btnSystem", "Preset");
                session.Click("btnSecondFunction", "Last Setting");
                session.Select(FormSession.VSA2017Serial);
                session.Select(FormSession.TSA2012Serial);
                // With Last Setting off the switch leaves it off, and the marker comes back off.
                Assert.Equal("Off", Caption(session, "Last Setting"));
                session.Click("btnFunction", "Marker");
                Assert.Equal("Off", Caption(session, "Marker"));
            }
        }

        [Fact]
        public void SaveConfig_WritesOnlyTheSwitchedOnParts()
        {
            using (FormSession session = new FormSession())
            {
                string folder = FoldersOperation.SettingsFolderPath + "\\Saved";
                session.Click("btnSystem", "Save Config");
                // With Markers switched off, the save writes three files and no marker file.
                session.Click("btnSecondFunction", "Markers");
                Assert.Equal("Off", Caption(session, "Markers"));
                Save_Config(session, folder);
                Assert.Equal(Common.Constant.MessageText[(int)Common.Constant.MessageIndex.FileExportMessageIndex], Message(session));
                Assert.Equal(new[] { "DeltaMarker.txt", "LimitLine.txt", "Parameter.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
                // Parameter.txt holds name=value lines.
                Assert.Contains("TSA2012Para.Step=" + session.Dongle.TSA2012Para.Step, File.ReadAllLines(folder + "\\Parameter.txt"));

                session.Click("btnSecondFunction", "All");
                // All switches every part off together, and pressing it again switches them all
                // back on.
                Assert.All(new[] { "All", "Parameters", "Markers", "Delta Markers", "Limit Lines" }, b => Assert.Equal("Off", Caption(session, b)));
                session.Click("btnSecondFunction", "All");
                Assert.All(new[] { "All", "Parameters", "Markers", "Delta Markers", "Limit Lines" }, b => Assert.Equal("On", Caption(session, b)));
            }
        }

        [Fact]
        public void Record_SavesTheSweepsAndPlaysThemBack()
        {
            using (FormSession session = new FormSession())
            {
                AxTeeChart.AxTChart chart = session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
                // Starts the sweep so there are traces to record.
                session.Master.PerformClick();
                session.Click("btnSystem", "Record");
                Press(session, "Record");
                Assert.Equal("On", Caption(session, "Record"));
                // Single requires that recording made exactly one folder under the serial's record
                // folder.
                string folder = Directory.GetDirectories(FoldersOperation.RecordFolderPath + "\\" + FormSession.TSA2012Serial).Single();
                // Records are named by number, so waiting for 3.tee means three sweeps are saved.
                session.Assert_Wait(() => File.Exists(folder + "\\3.tee"), "three sweeps recorded");
                Press(session, "Record");
                session.Pump(200);
                // Counted before notes.tee is added, so the count is of numbered records only.
                int count = Directory.GetFiles(folder, "*.tee").Length;
                // A .tee file whose name is no record number is left out of the playback.
                File.WriteAllText(folder + "\\notes.tee", string.Empty);

                session.Answer_Folder_Dialog(folder);
                Press(session, "Open Record");
                Assert.Equal("this folder has " + count + " record(s)!", Message(session));
                Press(session, "Speed");
                // Speed steps from its first setting to x2.
                Assert.Equal("x2", Caption(session, "Speed"));
                // Clearing series 2 means the point count checked below comes from playback.
                chart.Series(2).Clear();
                Press(session, "Play");
                Assert.Equal(AllButtons.MasterSwitchStatusText[0], session.Master.Text);
                // PlayFileIndex is zero-based, so count − 1 is the last record.
                session.Assert_Wait(() => session.Get<int>("PlayFileIndex") == count - 1, "played to the last record");
                Assert.Equal((int)session.Dongle.TSA2012Para.Points, chart.Series(2).Count);

                Press(session, "Pause");
                Press(session, "Backward");
                session.Pump(1500);
                // After Backward from the last record and the pump, the index is expected to stand
                // two records back.
                Assert.Equal(count - 3, session.Get<int>("PlayFileIndex"));
            }
        }

        [Fact]
        public void Hardcopy_WritesTheImageAndTheShownTraces()
        {
            using (FormSession session = new FormSession())
            {
                // Auxiliary buttons 1 and 2 are pressed before the sweep; the hardcopy below then
                // writes the _ave and _max files checked at the end.
                session.Get<Button[]>("btnAuxiliaryFuction")[1].PerformClick();
                session.Get<Button[]>("btnAuxiliaryFuction")[2].PerformClick();
                session.Master.PerformClick();
                AxTeeChart.AxTChart chart = session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
                // Waits for a full trace of Points values before stopping.
                session.Assert_Wait(() => chart.Series(2).Count == session.Dongle.TSA2012Para.Points, "live trace");
                session.Master.PerformClick();
                session.Pump(300);

                session.Click("btnSystem", "Hardcopy");
                Assert.Equal(Common.Constant.MessageText[0], Message(session));
                string image = Directory.GetFiles(FoldersOperation.HardcopyFolderPath + "\\" + FormSession.TSA2012Serial, "*.jpg").Single();
                using (FileStream stream = File.OpenRead(image))
                using (System.Drawing.Image jpeg = System.Drawing.Image.FromStream(stream))
                {
                    // The saved image has the size of the main display's client area.
                    Assert.Equal(session.Get<Panel>("pnlMainDisplay").ClientSize, jpeg.Size);
                }
                // Drops ".jpg" to get the base name shared by the trace files.
                string name = image.Substring(0, image.Length - 4);
                // Each line of _data.txt is one point value of series 2 followed by a comma, in
                // chart order.
                Assert.Equal(Enumerable.Range(0, chart.Series(2).Count).Select(i => chart.Series(2).get_PointValue(i) + ","), File.ReadAllLines(name + "_data.txt"));
                Assert.Equal(chart.Series(2).Count, File.ReadAllLines(name + "_ave.txt").Length);
                Assert.Equal(chart.Series(2).Count, File.ReadAllLines(name + "_max.txt").Length);
            }
        }
    }
}
