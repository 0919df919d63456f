/*
 * Saves a preset as one text file per part inside a folder, in the format PresetFileFormat
 * defines. Save_Preset_Files creates the folder first. For each part of the option that is not
 * null, it collects that part's lines with Write_Object and then writes them with Write_File,
 * replacing any earlier file of that name. A null part leaves its old file in the folder as it
 * was, so a later load still reads that older file.
 */
using System.Collections.Generic;
using System.IO;

namespace PresetFiles
{
    public static class SavePresetFiles
    {
        public static class General
        {
            /// <summary>
            /// Writes each part of the option that is not null into its file in the folder (see
            /// PresetFileFormat), creating the folder when missing.
            /// </summary>
            public static void Save_Preset_Files(PresetFilesOption _Option, string _FolderPath)
            {
                // Does nothing if the folder already exists, and creates any missing parent
                // folders.
                Directory.CreateDirectory(_FolderPath);
                // One list is shared by all parts, so each later part clears it first to keep
                // earlier lines out of its file.
                List<string> lines = new List<string>();
                if (_Option.TSADongle != null)
                {
                    // Both parameter sets go into one file, and their prefixes keep same-named
                    // members apart.
                    PresetFileFormat.Write_Object(lines, "TSA2012Para.", _Option.TSADongle.TSA2012Para);
                    PresetFileFormat.Write_Object(lines, "VSA2017Para.", _Option.TSADongle.VSA2017Para);
                    PresetFileFormat.Write_File(_FolderPath + PresetFileFormat.ParameterFileName, lines);
                }
                if (_Option.Marker != null)
                {
                    lines.Clear();
                    for (int i = 0; i < _Option.Marker.Length; i++)
                    {
                        // The index prefix ties each line to its position in the array, so the
                        // load side needs an array at least as long to read every marker back.
                        PresetFileFormat.Write_Object(lines, i + ".", _Option.Marker[i]);
                    }
                    PresetFileFormat.Write_File(_FolderPath + PresetFileFormat.MarkerFileName, lines);
                }
                if (_Option.DeltaMarker != null)
                {
                    lines.Clear();
                    for (int i = 0; i < _Option.DeltaMarker.Length; i++)
                    {
                        PresetFileFormat.Write_Object(lines, i + ".", _Option.DeltaMarker[i]);
                    }
                    PresetFileFormat.Write_File(_FolderPath + PresetFileFormat.DeltaMarkerFileName, lines);
                }
                if (_Option.LimitLine != null)
                {
                    lines.Clear();
                    // The limit line gets no prefix, and LoadPresetFiles reads it with the same
                    // empty prefix.
                    PresetFileFormat.Write_Object(lines, string.Empty, _Option.LimitLine);
                    PresetFileFormat.Write_File(_FolderPath + PresetFileFormat.LimitLineFileName, lines);
                }
            }
        }
    }
}
