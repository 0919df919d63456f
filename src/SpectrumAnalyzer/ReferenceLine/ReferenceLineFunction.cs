using System;
using System.Globalization;
using System.IO;

namespace SpectrumAnalyzer.ReferenceLine
{
    public static class ReferenceLineFunction
    {
        // Indexes 0, 1 and 2 are the current (raw), average and max traces.
        public static readonly string[] SeriesNameWhereReferenceLineComeFrom = { "Current", "Average", "Max" };

        public static ReferenceLineInfo ReferenceLine = new ReferenceLineInfo(0);

        /// <summary>
        /// Captures the first _points values of a trace; DataArray then has exactly _points
        /// values, so the chart draws only the captured sweep.
        /// </summary>
        public static void Update_ReferenceLine_DataArray(ref ReferenceLineInfo _ReferenceLine, double[] _sourceArray, long _points)
        {
            double[] data = new double[_points];
            Array.Copy(_sourceArray, data, _points);
            _ReferenceLine.DataArray = data;
        }

        /// <summary>
        /// Writes one value per line in invariant culture, the limit-line file format, so an
        /// exported reference line can be loaded as a limit line.
        /// </summary>
        public static void Save_ReferenceLine_To_File(string _fileName, ReferenceLineInfo _ReferenceLine)
        {
            using (StreamWriter writer = new StreamWriter(_fileName))
            {
                foreach (double value in _ReferenceLine.DataArray)
                {
                    writer.WriteLine(value.ToString("R", CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
