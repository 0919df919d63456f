using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SpectrumAnalyzer.LimitLine
{
    /// <summary>
    /// A limit-line file is plain text with one amplitude per line (invariant culture, e.g.
    /// "-35.5"); blank lines are skipped. The values are spread evenly over the sweep: the first
    /// at the first point, the last at the last point, linear in between. So one line gives a
    /// flat line, two lines a slope, and a saved reference line gives itself back.
    /// </summary>
    public static class LimitLineFunction
    {
        public enum LimitLineType
        {
            UpperLimit,
            LowerLimit
        }

        public static readonly string[] LimitLineDetectorMode = { "Lower", "Upper", "Both" };
        public static string LimitLineAlarmText = "Limit line fail:";

        public static LimitLineInfo LimitLines = new LimitLineInfo();

        /// <summary>
        /// Leaves both arrays unchanged and returns false when the file holds no value or a line
        /// that is not a number.
        /// </summary>
        public static bool Make_LimitLine_Array_From_File(string _fileName, ref double[] _sourceArray, ref double[] _destinationArray, uint _points)
        {
            List<double> values = new List<double>();
            foreach (string line in File.ReadAllLines(_fileName))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                double value;
                if (!double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return false;
                }
                values.Add(value);
            }
            if (values.Count == 0)
            {
                return false;
            }
            _sourceArray = values.ToArray();
            _destinationArray = Spread_Over_Points(_sourceArray, _points);
            return true;
        }

        /// <summary>
        /// Point p takes the value at position p * (n - 1) / (points - 1) of the n source values,
        /// e.g. source -20, -40 over 5 points gives -20, -25, -30, -35, -40. An empty source gives
        /// an empty line.
        /// </summary>
        private static double[] Spread_Over_Points(double[] _sourceArray, uint _points)
        {
            if (_sourceArray.Length == 0)
            {
                return new double[0];
            }
            double[] destination = new double[_points];
            for (int p = 0; p < _points; p++)
            {
                double position = (_points > 1) ? (double)p * (_sourceArray.Length - 1) / (_points - 1) : 0;
                int lower = Math.Min((int)position, _sourceArray.Length - 1);
                int upper = Math.Min(lower + 1, _sourceArray.Length - 1);
                destination[p] = _sourceArray[lower] + (_sourceArray[upper] - _sourceArray[lower]) * (position - lower);
            }
            return destination;
        }

        /// <summary>
        /// Spreads both loaded lines over a new point count and redraws them.
        /// </summary>
        public static void Update_LimitLine(LimitLineInfo _LimitLine, uint _points, TeeChart.ISeries _upperSeries, TeeChart.ISeries _lowerSeries)
        {
            _LimitLine.LimitLineUpperLimitDestinationArray = Spread_Over_Points(_LimitLine.LimitLineUpperLimitSourceArray, _points);
            _LimitLine.LimitLineLowerLimitDestinationArray = Spread_Over_Points(_LimitLine.LimitLineLowerLimitSourceArray, _points);
            Redraw_LimitLine(_upperSeries, _LimitLine, LimitLineType.UpperLimit);
            Redraw_LimitLine(_lowerSeries, _LimitLine, LimitLineType.LowerLimit);
        }

        public static void Redraw_LimitLine(TeeChart.ISeries _series, LimitLineInfo _LimitLine, LimitLineType _type)
        {
            double[] line = (_type == LimitLineType.UpperLimit) ? _LimitLine.LimitLineUpperLimitDestinationArray : _LimitLine.LimitLineLowerLimitDestinationArray;
            _series.Clear();
            _series.AddArray(line.Length, line, System.Reflection.Missing.Value);
        }

        /// <summary>
        /// True when the check may run: limit lines are on and every line the detector mode
        /// checks is on and loaded (mode 0 the lower, 1 the upper, 2 both).
        /// </summary>
        public static bool IsLimitLineValid(LimitLineInfo _LimitLine)
        {
            bool upper = _LimitLine.LimitLineUpperLimitEnable && _LimitLine.LimitLineUpperLimitDestinationArray.Length > 0;
            bool lower = _LimitLine.LimitLineLowerLimitEnable && _LimitLine.LimitLineLowerLimitDestinationArray.Length > 0;
            if (!_LimitLine.Enable)
            {
                return false;
            }
            else if (_LimitLine.DetectorMode == 0)
            {
                return lower;
            }
            else if (_LimitLine.DetectorMode == 1)
            {
                return upper;
            }
            else if (_LimitLine.DetectorMode == 2)
            {
                return upper && lower;
            }
            return false;
        }
    }
}
