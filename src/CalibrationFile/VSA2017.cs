using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CalibrationFile
{
    /// <summary>
    /// Calibration table of a VSA2017 dongle. The file is plain text with one signed 16-bit
    /// amplitude correction (0.01 dB) per line. Reading it replaces the buffer with the entries,
    /// 2 bytes each, little-endian; the command packet builder sends that buffer as the payload.
    /// </summary>
    public static class VSA2017
    {
        /// <summary>
        /// False when the file is missing or holds a line that is not a 16-bit number; the buffer
        /// is then left as it was.
        /// </summary>
        public static bool Read_Calibration_File(string _FilePath, ref byte[] _Buffer)
        {
            if (!File.Exists(_FilePath))
                return false;

            List<byte> table = new List<byte>();
            foreach (string line in File.ReadAllLines(_FilePath))
            {
                if (line.Trim() == string.Empty)
                    continue;
                short entry;
                if (!short.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out entry))
                    return false;
                table.Add((byte)entry);
                table.Add((byte)(entry >> 8));
            }

            _Buffer = table.ToArray();
            return true;
        }
    }
}
