using System;
using System.IO;
using System.Windows.Forms;

using DongleParameter;

namespace SystemFolder
{
    /// <summary>
    /// All files live under one master folder in the user's documents folder. The folder paths
    /// end without a backslash; sub paths (PresetFolderPath, PresetSubFolderPath, the result of
    /// Get_SubDirectory_Path) start with one, so they are simply appended.
    /// </summary>
    public static class FoldersOperation
    {
        public enum PresetSubFolder
        {
            LastPreset = 6
        }

        public enum FolderBrowserDialogIndex
        {
            Load_Preset_Folder,
            Save_Config_Folder,
            Play_Record_Folder
        }

        public static readonly string[] FolderBrowserDialogTitleDescriptionString =
        {
            "Select the folder to load the preset from.",
            "Select the folder to save the configuration to.",
            "Select the record folder to play."
        };

        public static readonly string MasterFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\TSA";

        public static readonly string SettingsFolderPath = MasterFolderPath + "\\Settings";

        public static readonly string PresetFolderPath = "\\Preset";

        /// <summary>
        /// [0]..[5] the six preset buttons, [6] the last setting kept when switching dongles.
        /// </summary>
        public static readonly string[] PresetSubFolderPath =
        {
            "\\Preset1", "\\Preset2", "\\Preset3", "\\Preset4", "\\Preset5", "\\Preset6", "\\LastPreset"
        };

        public static readonly string RecordFolderPath = MasterFolderPath + "\\Record";

        public static readonly string HardcopyFolderPath = MasterFolderPath + "\\Hardcopy";

        public static readonly string LimitLineFolderPath = MasterFolderPath + "\\LimitLine";

        public static readonly string ReferenceLineFolderPath = MasterFolderPath + "\\ReferenceLine";

        public static readonly string AdapterFolderPath = MasterFolderPath + "\\Adapter";

        public static readonly string CalibrationFolderPath = MasterFolderPath + "\\Calibration";

        /// <summary>
        /// Sub folder name used while no dongle is selected.
        /// </summary>
        public static readonly string DefaultFolderPath = "Default";

        /// <summary>
        /// Creates the master folder and the folders under it that are missing.
        /// </summary>
        public static void Create_Folders()
        {
            foreach (string path in new string[] { SettingsFolderPath + PresetFolderPath, RecordFolderPath, HardcopyFolderPath,
                LimitLineFolderPath, ReferenceLineFolderPath, AdapterFolderPath, CalibrationFolderPath })
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Returns "\" + the serial number of the dongle, or "\" + _DefaultFolder when no dongle
        /// is selected (empty when that is empty too), and creates that sub folder under every
        /// folder kept per dongle, with its preset folders.
        /// </summary>
        public static string Get_SubDirectory_Path(string _DefaultFolder, TSADongleInfo _TSADongle)
        {
            string name = _TSADongle.USBDongleInfo.SerialNumber;
            if (string.IsNullOrEmpty(name))
            {
                name = _DefaultFolder;
            }
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            string sub = "\\" + name;
            foreach (string path in new string[] { RecordFolderPath, HardcopyFolderPath, LimitLineFolderPath, ReferenceLineFolderPath })
            {
                Directory.CreateDirectory(path + sub);
            }
            foreach (string preset in PresetSubFolderPath)
            {
                Directory.CreateDirectory(SettingsFolderPath + PresetFolderPath + sub + preset);
            }
            return sub;
        }

        /// <summary>
        /// Asks for a folder, starting in the dongle's record folder for playing and in its
        /// preset folder otherwise. Returns string.Empty when cancelled.
        /// </summary>
        public static string Get_Selected_Folder(string _Description, TSADongleInfo _TSADongle)
        {
            string start = SettingsFolderPath + PresetFolderPath;
            if (_Description == FolderBrowserDialogTitleDescriptionString[(int)FolderBrowserDialogIndex.Play_Record_Folder])
            {
                start = RecordFolderPath;
            }
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = _Description;
                dialog.SelectedPath = start + Get_SubDirectory_Path(string.Empty, _TSADongle);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }
            return string.Empty;
        }

        public static SaveFileDialog SaveFileDialog_Initialize(string _FileName, string _InitialDirectory, string _Filter)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = _FileName;
            dialog.InitialDirectory = _InitialDirectory;
            dialog.Filter = _Filter;
            dialog.RestoreDirectory = true;
            return dialog;
        }

        public static OpenFileDialog OpenFileDialog_Initialize(string _InitialDirectory, string _Filter)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = _InitialDirectory;
            dialog.Filter = _Filter;
            dialog.RestoreDirectory = true;
            return dialog;
        }
    }
}
