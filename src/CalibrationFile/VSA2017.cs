using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CalibrationFile
{
    /// <summary>
    /// Calibration table of a VSA2017 dongle. The file is plain text with one signed 16-bit
    /// amplitude correction (0.01 dB) per line. It is loaded into the start of the transmit buffer
    /// as the entry count (2 bytes, little-endian) followed by the entries (2 bytes each,
    /// little-endian), where the command packet builder takes it from.
    /// </summary>
    public static class VSA2017
    {
        /// <summary>
        /// False when the file is missing, holds a line that is not a 16-bit number, or does not
        /// fit the buffer.
        /// </summary>
        public static bool Read_Calibration_File(string _FilePath, ref byte[] _Buffer)
        {
            if (!File.Exists(_FilePath))
                return false;

            List<short> entries = new List<short>();
            foreach (string line in File.ReadAllLines(_FilePath))
            {
                if (line.Trim() == string.Empty)
                    continue;
                short entry;
                if (!short.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out entry))
                    return false;
                entries.Add(entry);
            }

            if (2 + entries.Count * 2 > _Buffer.Length)
                return false;

            _Buffer[0] = (byte)entries.Count;
            _Buffer[1] = (byte)(entries.Count >> 8);
            for (int i = 0; i < entries.Count; i++)
            {
                _Buffer[2 + i * 2] = (byte)entries[i];
                _Buffer[3 + i * 2] = (byte)(entries[i] >> 8);
            }
            return true;
        }
    }
}
