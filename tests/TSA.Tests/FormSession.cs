using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace TSA.Tests
{
    /// <summary>
    /// The program's main window, started as Program.Main starts it, with the stand-in dongles of
    /// a devices file of its own. The form's members are private, so they are reached by name.
    /// </summary>
    public sealed class FormSession : IDisposable
    {
        public const string TSA2012Line = "\\\\?\\hid#vid_0483&pid_5750#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}\tTS41812345678\t/dev/null";
        public const string TSA2012Serial = "TS41800001678";
        public const string VSA2017Serial = "VS63800001";

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        private readonly string devicesFile = Path.GetTempFileName();

        /// <summary>
        /// The devices file of the stand-in host: a line a device.
        /// </summary>
        public string DevicesFile
        {
            get { return devicesFile; }
        }
        private Process vsa2017Dongle;

        /// <summary>
        /// The stand-in VSA2017 dongle's process, when one was started.
        /// </summary>
        public Process VSA2017Dongle
        {
            get { return vsa2017Dongle; }
        }
        public readonly MainForm Form;

        /// <summary>
        /// Starts the form with a TSA2012 attached, and a VSA2017 too when asked.
        /// </summary>
        public FormSession(bool _WithVSA2017 = false)
        {
            File.WriteAllText(devicesFile, TSA2012Line + "\n");
            Environment.SetEnvironmentVariable("TSA_DEVICES_FILE", devicesFile);
            if (_WithVSA2017)
            {
                ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vsa2017dongle"));
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.EnvironmentVariables["TSA_DEVICES_FILE"] = devicesFile;
                vsa2017Dongle = Process.Start(start);
                vsa2017Dongle.StandardOutput.ReadLine();
            }

            Form = new MainForm();
            Form.Show();
            Assert_Wait(() => Get<ComboBox[]>("cboDeviceSerialNumber")[0].Items.Count == (_WithVSA2017 ? 2 : 1), "dongles listed");
        }

        public T Get<T>(string _Name)
        {
            return (T)typeof(MainForm).GetField(_Name, Members).GetValue(Form);
        }

        public void Set(string _Name, object _Value)
        {
            typeof(MainForm).GetField(_Name, Members).SetValue(Form, _Value);
        }

        public object Call(string _Name, params object[] _Arguments)
        {
            return typeof(MainForm).GetMethods(Members).First(m => m.Name == _Name && m.GetParameters().Length == _Arguments.Length).Invoke(Form, _Arguments);
        }

        public DongleParameter.TSADongleInfo Dongle
        {
            get { return Get<DongleParameter.TSADongleInfo>("curTSADongle"); }
        }

        /// <summary>
        /// Runs the form's message loop for the given time.
        /// </summary>
        public void Pump(int _Milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            } while (watch.ElapsedMilliseconds < _Milliseconds);
        }

        /// <summary>
        /// Runs the message loop until the condition holds; fails after ten seconds.
        /// </summary>
        public void Assert_Wait(Func<bool> _Condition, string _What)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!_Condition())
            {
                if (watch.ElapsedMilliseconds > 10000)
                    throw new TimeoutException("Timed out waiting for: " + _What);
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Selects the dongle with this serial number in the device list.
        /// </summary>
        public void Select(string _SerialNumber)
        {
            ComboBox combo = Get<ComboBox[]>("cboDeviceSerialNumber")[0];
            combo.SelectedItem = combo.Items.Cast<string>().First(s => s == _SerialNumber);
            Pump(100);
        }

        public Button Master
        {
            get { Button[] system = Get<Button[]>("btnSystem"); return system[system.Length - 1]; }
        }

        public Button Button(string _Array, string _Text)
        {
            return Get<Button[]>(_Array).First(b => b != null && b.Visible && b.Text.Split('\r', '\n')[0] == _Text);
        }

        public void Click(string _Array, string _Text)
        {
            Button(_Array, _Text).PerformClick();
            Pump(50);
        }

        /// <summary>
        /// Opens the input box of a second-function button and applies the text with Enter.
        /// </summary>
        public void Enter(string _Button, string _Text)
        {
            Click("btnSecondFunction", _Button);
            TextBox input = Get<TextBox>("txtInput");
            input.Text = _Text;
            Get<Button[]>("btnEnter")[4].PerformClick();
            Pump(50);
        }

        /// <summary>
        /// Opens the combo box of a second-function button and picks the choice as a user does.
        /// </summary>
        public void Choose(string _Button, int _Index)
        {
            Click("btnSecondFunction", _Button);
            Set("bInputComboBoxClicked", true);
            Get<ComboBox>("cboInput").SelectedIndex = _Index;
            Pump(50);
        }

        /// <summary>
        /// Answers the next folder dialog as a user who picks this folder and presses OK.
        /// </summary>
        public void Answer_Folder_Dialog(string _Folder)
        {
            Answer_Dialog((dialog, owner) =>
            {
                typeof(FolderBrowserDialog).GetField("selectedPath", Members).SetValue(owner, _Folder);
                dialog.DialogResult = DialogResult.OK;
            });
        }

        /// <summary>
        /// Answers the next open or save dialog as a user who types this file name (or keeps the
        /// proposed one when null) and presses Open or Save.
        /// </summary>
        public void Answer_File_Dialog(string _FileName)
        {
            Answer_Dialog((dialog, owner) =>
            {
                if (_FileName != null)
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Members).GetValue(owner)).Text = _FileName;
                ((Button)typeof(FileDialog).GetField("openSaveButton", Members).GetValue(owner)).PerformClick();
            });
        }

        /// <summary>
        /// Once the next common dialog shows, answers it with its window and the dialog object.
        /// </summary>
        private void Answer_Dialog(Action<Form, object> _Answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm" && f.Visible);
                if (dialog == null)
                    return;
                timer.Dispose();
                _Answer(dialog, dialog.GetType().GetField("owner", Members).GetValue(dialog));
            };
            timer.Start();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
            if (vsa2017Dongle != null)
            {
                vsa2017Dongle.Kill();
                vsa2017Dongle.WaitForExit();
            }
            File.Delete(devicesFile);
        }
    }
}
