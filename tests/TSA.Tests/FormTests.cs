/*
 * Each test opens a FormSession, which writes the devices file, can start the VSA2017 process and
 * shows MainForm. It then acts through the form's private controls, found by name, and asserts on
 * their text and state. Clicks and direct handler calls are followed by Pump or Assert_Wait, so
 * the form's queued messages and timers run before the checks. Disposing the session at the end of
 * each using block closes the form, ends the process and deletes the file, so the tests share no
 * state.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CustomizeButtons;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The jobs of the main window, through its own controls.
    /// </summary>
    public class FormTests
    {
        [Fact]
        public void Start_ShowsFunctionButtonsAndListsTheDongle()
        {
            // Without the VSA2017, the constructor has already waited until the device list holds
            // exactly one entry.
            using (FormSession session = new FormSession())
            {
                Button[] functions = session.Get<Button[]>("btnFunction");
                // The captions are compared in order, so a reordered or renamed function button
                // fails here.
                Assert.Equal(AllButtons.FunctionButtonsDescription, functions.Select(b => b.Text));
                // Each function button must be shown at start, and so must the panel holding it.
                Assert.True(functions.All(b => b.Visible && b.Parent.Visible));
                // The form's current dongle record, read through the Dongle property, must carry
                // TSA2012Serial.
                Assert.Equal(FormSession.TSA2012Serial, session.Dongle.USBDongleInfo.SerialNumber);
                Assert.Equal(SpectrumAnalyzer.Model.DeviceStatus[0], session.Get<Label[]>("lblDeviceStatus")[0].Text);
            }
        }

        [Fact]
        public void Detection_ListsPluggedDonglesAndDropsUnpluggedOnes()
        {
            using (FormSession session = new FormSession(true))
            {
                // Index 0 of the cboDeviceSerialNumber array is the list that the session waits on
                // and selects from.
                ComboBox devices = session.Get<ComboBox[]>("cboDeviceSerialNumber")[0];
                string[] lines = File.ReadAllLines(session.DevicesFile);
                // Keeping only the line the session wrote first takes the VSA2017 off the list.
                // The form must notice this by itself while Assert_Wait pumps messages.
                File.WriteAllLines(session.DevicesFile, lines.Take(1));
                session.Assert_Wait(() => devices.Items.Count == 1, "VSA2017 dropped");
                // The selected dongle stays selected.
                Assert.Equal(FormSession.TSA2012Serial, devices.Text);

                // Writing back all the saved lines must bring the VSA2017 back, at index 1 after
                // the TSA2012, which stays selected.
                File.WriteAllLines(session.DevicesFile, lines);
                session.Assert_Wait(() => devices.Items.Count == 2, "VSA2017 listed again");
                Assert.Equal(FormSession.VSA2017Serial, devices.Items[1]);
            }
        }

        [Fact]
        public void Selection_ShowsTheModelAndItsSweep()
        {
            using (FormSession session = new FormSession(true))
            {
                // Select pumps for 100 ms after the choice, so the labels below are already
                // updated.
                session.Select(FormSession.VSA2017Serial);
                // lblDeviceName[0] shows the model name, and lblSummary shows the description that
                // Model returns for this serial.
                Assert.Equal("VSA6G2-A", session.Get<Label[]>("lblDeviceName")[0].Text);
                Assert.Equal(SpectrumAnalyzer.Model.Return_Product_Description(FormSession.VSA2017Serial), session.Get<Label>("lblSummary").Text);
                Assert.Equal(FormSession.VSA2017Serial, session.Dongle.USBDongleInfo.SerialNumber);
                // The bottom labels show the new dongle's span.
                Assert.Equal("6GHz", session.Get<Label[]>("lblSignalContent")[2].Text);
            }
        }

        [Fact]
        public void Panels_ShowTheirButtonsForTheSelectedModel()
        {
            using (FormSession session = new FormSession())
            {
                // Click pumps for 50 ms, which gives the panel time to fill in its second-function
                // buttons.
                session.Click("btnFunction", "Marker");
                Button[] second = session.Get<Button[]>("btnSecondFunction");
                Assert.Equal("Marker", session.Get<Label>("lblCornerUnit").Text);
                // Only visible buttons count, and only the first line of each caption, since later
                // lines hold the button's current setting.
                Assert.Equal(SecondFunctionButtonsDefine.MarkerSecondFunctionButtons.Select(b => b.Description), second.Where(b => b.Visible).Select(b => b.Text.Split('\r', '\n')[0]));

                // Peak opens once the marker is on.
                session.Click("btnSecondFunction", SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[1].Description);
                // Item 1 turns the marker on and item 5 opens Peak; after that, second[1] holds
                // entry 1 of the Peak menu.
                session.Click("btnSecondFunction", SecondFunctionButtonsDefine.MarkerSecondFunctionButtons[5].Description);
                Assert.Equal(SecondFunctionButtonsDefine.PeakSecondFunctionButtons[1].Description, second[1].Text.Split('\r', '\n')[0]);

                // The detector is a VSA2017 setting: no buttons for a TSA2012.
                session.Click("btnFunction", "Detector");
                // With a TSA2012 selected, no second-function button may be left visible.
                Assert.DoesNotContain(second, b => b.Visible);
            }
        }

        [Fact]
        public void InputBox_AppliesTheValueWithItsUnitAndStepsIt()
        {
            using (FormSession session = new FormSession())
            {
                // Item 2 of the TSA2012 frequency buttons is looked up by its description; its
                // caption is then followed as the stop frequency.
                string stop = SecondFunctionButtonsDefine.TSA2012FrequencySecondFunctionButtons[2].Description;
                session.Click("btnFunction", "Frequency");
                session.Click("btnSecondFunction", stop);
                TextBox input = session.Get<TextBox>("txtInput");
                Assert.True(input.Visible);
                // Typing "2" and pressing unit button 0 gives a caption ending in 2GHz, so that
                // button applies the value in GHz.
                input.Text = "2";
                session.Get<Button[]>("btnEnter")[0].PerformClick();
                session.Pump(50);
                Button button = session.Button("btnSecondFunction", stop);
                Assert.EndsWith("2GHz", button.Text);

                session.Click("btnSecondFunction", stop);
                // The handler is called directly with a built key event. With the caret at 1, Up
                // must raise the stop from 2 GHz to 3 GHz.
                input.SelectionStart = 1;
                session.Call("txtInput_KeyDown", input, new KeyEventArgs(Keys.Up));
                session.Pump(50);
                Assert.EndsWith("3GHz", button.Text);

                // Right at the end of a whole number opens a decimal place; the value stays.
                input.Text = "3";
                input.SelectionStart = 1;
                // No Pump is needed here, because the handler changes the text at once.
                session.Call("txtInput_KeyDown", input, new KeyEventArgs(Keys.Right));
                Assert.Equal("3.0", input.Text);
                // A lone dot is no number yet: Enter leaves the box open and the value as it was.
                input.Text = ".";
                // Button 4 is the plain Enter that FormSession.Enter also uses.
                session.Get<Button[]>("btnEnter")[4].PerformClick();
                Assert.True(input.Visible);
                Assert.EndsWith("3GHz", button.Text);

                // Escape is sent through KeyPress as a character, not through KeyDown.
                session.Call("txtInput_KeyPress", input, new KeyPressEventArgs((char)Keys.Escape));
                Assert.False(input.Visible);
            }
        }

        [Theory]
        [InlineData(FormSession.TSA2012Serial)]
        [InlineData(FormSession.VSA2017Serial)]
        public void MasterSwitch_RunsTheLiveSpectrumAndStopsIt(string _SerialNumber)
        {
            // Both dongles are attached, so either serial can be selected.
            using (FormSession session = new FormSession(true))
            {
                session.Select(_SerialNumber);
                AxTeeChart.AxTChart chart = session.Get<AxTeeChart.AxTChart>("tchSpectralAnalysis");
                // Series 2 is cleared first, so the count below only rises with points drawn after
                // the switch.
                chart.Series(2).Clear();
                session.Master.PerformClick();
                // The master button is the last of btnSystem; while the dongle runs, its caption
                // shows status text 1.
                Assert.Equal(AllButtons.MasterSwitchStatusText[1], session.Master.Text);
                session.Assert_Wait(() => chart.Series(2).Count > 100, "live trace");
                // The test tone is the highest point of the trace.
                session.Pump(500);
                // After another 500 ms of sweeping, the trace maximum must lie between -40 and
                // -20, a level that only the tone reaches.
                double[] trace = Enumerable.Range(0, chart.Series(2).Count).Select(i => chart.Series(2).get_PointValue(i)).ToArray();
                Assert.InRange(trace.Max(), -40d, -20d);

                session.Master.PerformClick();
                Assert.Equal(AllButtons.MasterSwitchStatusText[0], session.Master.Text);
                // The first pause lets points already on their way land. After clearing, the
                // second pause must add no point, which shows that the sweep stopped.
                session.Pump(500);
                chart.Series(2).Clear();
                session.Pump(500);
                Assert.Equal(0, chart.Series(2).Count);
            }
        }

        [Fact]
        public void ScanMode_NeedsARunningDongleAndTakesSingleSweeps()
        {
            using (FormSession session = new FormSession())
            {
                Button[] system = session.Get<Button[]>("btnSystem");
                // Scan mode is the button just before the master switch in btnSystem.
                Button scanMode = system[system.Length - 2];
                scanMode.PerformClick();
                Assert.Equal("Please run the dongle first!", session.Get<Label>("lblMessage").Text);
                Assert.True(session.Get<Panel>("pnlMessageDisplay").Visible);
                // The message panel must hide by itself within Assert_Wait's ten seconds.
                session.Assert_Wait(() => !session.Get<Panel>("pnlMessageDisplay").Visible, "message closed");

                // With the dongle running, scan mode switches it to single sweeps, and the master
                // caption returns to status text 0.
                session.Master.PerformClick();
                scanMode.PerformClick();
                Assert.Equal((byte)ScanMode.Single, session.Dongle.TSA2012Para.ScanMode);
                Assert.Equal(AllButtons.MasterSwitchStatusText[0], session.Master.Text);
                // One sweep is taken, then the trace stays.
                session.Assert_Wait(() => !session.Get<bool>("SingleScanSwitchOn"), "single sweep taken");
            }
        }
    }
}
