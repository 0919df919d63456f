/*
 * Reads a saved preset back from a folder by filling objects the caller already holds instead of
 * creating new ones. For each part of the option that is not null, Read_Preset_File checks for
 * that part's file and parses it into a name-to-text dictionary with PresetFileFormat.Read_File.
 * It then passes that dictionary to Read_Object with the same prefix SavePresetFiles writes. A
 * part whose file is missing is skipped and keeps its current values, so a folder holding only
 * some of the files loads only those parts.
 */
using System.Collections.Generic;
using System.IO;

namespace PresetFiles
{
    public static class LoadPresetFiles
    {
        public static class General
        {
            /// <summary>
            /// Fills each part of the option that is not null, in place, from its file in the
            /// folder when that file exists. Returns the number of files read.
            /// </summary>
            public static int Read_Preset_File(string _FolderPath, ref PresetFilesOption _Option)
            {
                // Counts files read, not members set: with all four parts given and only
                // Parameter.txt and Marker.txt present, the result is 2.
                int count = 0;
                Dictionary<string, string> values;
                // One file holds both of the dongle's parameter sets, and only the prefixes tell
                // them apart.
                if (_Option.TSADongle != null && File.Exists(_FolderPath + PresetFileFormat.ParameterFileName))
                {
                    values = PresetFileFormat.Read_File(_FolderPath + PresetFileFormat.ParameterFileName);
                    PresetFileFormat.Read_Object(values, "TSA2012Para.", _Option.TSADongle.TSA2012Para);
                    PresetFileFormat.Read_Object(values, "VSA2017Para.", _Option.TSADongle.VSA2017Para);
                    count++;
                }
                if (_Option.Marker != null && File.Exists(_FolderPath + PresetFileFormat.MarkerFileName))
                {
                    values = PresetFileFormat.Read_File(_FolderPath + PresetFileFormat.MarkerFileName);
                    // Marker i reads only the keys starting with "i.". File entries past the
                    // array's length are ignored, and markers with no entries keep their values.
                    // Each element must be non-null because Read_Object calls GetType on it.
                    for (int i = 0; i < _Option.Marker.Length; i++)
                    {
                        PresetFileFormat.Read_Object(values, i + ".", _Option.Marker[i]);
                    }
                    count++;
                }
                if (_Option.DeltaMarker != null && File.Exists(_FolderPath + PresetFileFormat.DeltaMarkerFileName))
                {
                    values = PresetFileFormat.Read_File(_FolderPath + PresetFileFormat.DeltaMarkerFileName);
                    for (int i = 0; i < _Option.DeltaMarker.Length; i++)
                    {
                        PresetFileFormat.Read_Object(values, i + ".", _Option.DeltaMarker[i]);
                    }
                    count++;
                }
                if (_Option.LimitLine != null && File.Exists(_FolderPath + PresetFileFormat.LimitLineFileName))
                {
                    values = PresetFileFormat.Read_File(_FolderPath + PresetFileFormat.LimitLineFileName);
                    // With an empty prefix the keys are the bare member names, as SavePresetFiles
                    // writes them.
                    PresetFileFormat.Read_Object(values, string.Empty, _Option.LimitLine);
                    count++;
                }
                return count;
            }
        }
    }
}
