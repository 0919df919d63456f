using System;
using System.IO;

namespace GlobalSettingsFile
{
    /// <summary>
    /// The settings file of one dongle's preset folder holds the line "LastSetting=True" or
    /// "LastSetting=False".
    /// </summary>
    public static class Function
    {
        private const string FileName = "\\GlobalSettings.txt";

        private const string LastSettingKey = "LastSetting=";

        /// <summary>
        /// With no file (a new dongle) the last setting is off.
        /// </summary>
        public static void Read_Global_Settings_File(string _FolderPath, ref bool _LastSetting)
        {
            _LastSetting = false;
            if (File.Exists(_FolderPath + FileName))
            {
                foreach (string line in File.ReadAllLines(_FolderPath + FileName))
                {
                    if (line.StartsWith(LastSettingKey))
                    {
                        _LastSetting = Convert.ToBoolean(line.Substring(LastSettingKey.Length));
                    }
                }
            }
        }

        public static void Write_Global_Settings_File(string _FolderPath, bool _LastSetting)
        {
            File.WriteAllLines(_FolderPath + FileName, new string[] { LastSettingKey + _LastSetting });
        }
    }
}
