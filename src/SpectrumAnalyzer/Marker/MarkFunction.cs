/*
 * Holds the shared marker state for the spectrum view and the demodulation diagram, with routines
 * to snap markers to points, label them, save and restore them as text, and find peaks.
 * Marker_Initialize must run before anything reads the two spectrum arrays, whose slots start
 * null. Make_Peak_List builds a list sorted highest first, and the Get_Peak_Item1 overloads read a
 * point index from it, either by rank or as the nearest peak on one side.
 */
using System;
using System.Collections.Generic;

namespace SpectrumAnalyzer.Marker
{
    public class MarkFunction
    {
        public static MarkerInfo[] MarkerOfSpectrumAnalyzer = new MarkerInfo[5];
        public static DeltaMarkerInfo[] DeltaMarkerOfSpectrumAnalyzer = new DeltaMarkerInfo[4];
        public static MarkerInfo MarkerOfDemodulationDiagram = new MarkerInfo("marker");
        /// <summary>
        /// A marker's SeriesIndex indexes this array, so series 0 to 3 are valid, which is the
        /// range restoring from text accepts.
        /// </summary>
        public static readonly string[] SeriesNameWhereMarkerCanLive = new string[] { "Current", "Average", "Max", "Reference" };
        /// <summary>
        /// Index 0 here is "None", the tracking value that restoring from text sets.
        /// </summary>
        public static readonly string[] MarkerAutomaticTrackingFunctionDescription = new string[] { "None", "Peak", "Second Peak", "Third Peak" };

        public static void Marker_Initialize()
        {
            for (int a = MarkerOfSpectrumAnalyzer.GetLowerBound(0); a < MarkerOfSpectrumAnalyzer.Length; a++)
            {
                MarkerOfSpectrumAnalyzer[a] = new MarkerInfo("Marker" + Convert.ToString(a + 1));
            }
            for (int a = DeltaMarkerOfSpectrumAnalyzer.GetLowerBound(0); a < DeltaMarkerOfSpectrumAnalyzer.Length; a++)
            {
                DeltaMarkerOfSpectrumAnalyzer[a] = new DeltaMarkerInfo();
            }

            MarkerOfDemodulationDiagram.Enable = true;
            MarkerOfDemodulationDiagram.SeriesIndex = 0;
            MarkerOfDemodulationDiagram.ValueIndex = 0;
        }

        /// <summary>
        /// For each enabled marker, snaps the point index to its stored value, treating ValueArray
        /// as ascending and non-empty. A value at or below the first entry gives 0, at or above the
        /// last gives the last index, and otherwise gives the first entry not below it; with {100,
        /// 200, 300}, a value of 250 gives 2. Disabled markers get index and value cleared.
        /// </summary>
        public static void Reset_Markers(MarkerInfo[] _Marker, ulong[] ValueArray)
        {
            for (int a = 0; a < _Marker.Length; a++)
            {
                if (_Marker[a].Enable)
                {
                    if (_Marker[a].Value <= ValueArray[0])
                    {
                        _Marker[a].ValueIndex = 0;
                    }
                    else if (_Marker[a].Value >= ValueArray[ValueArray.Length - 1])
                    {
                        _Marker[a].ValueIndex = ValueArray.Length - 1;
                    }
                    else
                    {
                        for (int b = 0; b < ValueArray.Length; b++)
                        {
                            if (_Marker[a].Value <= ValueArray[b])
                            {
                                _Marker[a].ValueIndex = b;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    _Marker[a].ValueIndex = 0;
                    _Marker[a].Value = 0;
                }
            }
        }

        /// <summary>
        /// Returns a short label for the first enabled marker on that series at that point, built
        /// from the first and last characters of its name, so Marker3 becomes M3. Returns empty
        /// when no marker matches.
        /// </summary>
        public static string Return_Marker_Name(MarkerInfo[] _Marker, string _seriesName, int _valueIndex)
        {
            for (int a = _Marker.GetLowerBound(0); a < _Marker.Length; a++)
            {
                if (_Marker[a].Enable)
                {
                    if (_seriesName == SeriesNameWhereMarkerCanLive[_Marker[a].SeriesIndex] && _valueIndex == _Marker[a].ValueIndex)
                    {
                        return _Marker[a].Name.Substring(0, 1) + _Marker[a].Name.Substring(_Marker[a].Name.Length - 1, 1);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the full name whenever the marker sits at that point; this overload does not
        /// check Enable.
        /// </summary>
        public static string Return_Marker_Name(MarkerInfo _Marker, int _valueIndex)
        {
            if (_valueIndex == _Marker.ValueIndex)
            {
                return _Marker.Name;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes one record per marker: the enable flag, series index and point index, joined by
        /// commas and followed by the separator. The last character is then dropped to remove the
        /// trailing separator.
        /// </summary>
        public static string Return_Marker_Information_String(MarkerInfo[] _Marker)
        {
            string text = string.Empty;
            for (int b = _Marker.GetLowerBound(0); b < _Marker.Length; b++)
            {
                text += Convert.ToInt32(_Marker[b].Enable) + "," +  _Marker[b].SeriesIndex + "," + _Marker[b].ValueIndex + Common.Constant.SeparatorString;
            }
            return text.Substring(0, text.Length - 1);
        }

        /// <summary>
        /// Splits on the separator's first character. Returns false if the record count differs
        /// from the marker count, or if any record lacks three fields, has an enable flag other
        /// than 0 or 1, has a series outside 0 to 3, or fails IsUnsign. Records are applied in
        /// order, so markers before a rejected record keep their new values.
        /// </summary>
        public static bool Set_Marker_from_Information_String(MarkerInfo[] _Marker, string _MarkerInfoString)
        {
            string[] records = _MarkerInfoString.Split(Common.Constant.SeparatorString.ToCharArray()[0]);
            if (records.Length != _Marker.Length)
            {
                return false;
            }
            else
            {
                for (int a = _Marker.GetLowerBound(0); a < _Marker.Length; a++)
                {
                    string[] fields = records[a].Split(',');
                    if (fields.Length != 3)
                    {
                        return false;
                    }
                    else if (fields[0] != "0" && fields[0] != "1")
                    {
                        return false;
                    }
                    else if (fields[1] != "0" && fields[1] != "1" && fields[1] != "2" && fields[1] != "3")
                    {
                        return false;
                    }
                    else if (!Common.Function.IsUnsign(fields[2]))
                    {
                        return false;
                    }
                    else
                    {
                        _Marker[a].Enable = Convert.ToBoolean(Convert.ToInt32(fields[0]));
                        _Marker[a].SeriesIndex = Convert.ToInt32(fields[1]);
                        _Marker[a].ValueIndex = Convert.ToInt32(fields[2]);
                        _Marker[a].AutomaticTrackingFunctionIndex = 0;
                    }
                }
                return true;
            }
        }

        public static bool MarkerExistsOrNot(string _seriesName)
        {
            for (int a = SeriesNameWhereMarkerCanLive.GetLowerBound(0); a < SeriesNameWhereMarkerCanLive.Length; a++)
            {
                if (_seriesName == SeriesNameWhereMarkerCanLive[a])
                {
                    return true;
                }
            }
            return false;
        }

        // Item1: pointIndex
        // Item2: data
        public static List<Tuple<int, double>> Make_Peak_List(double[] _dataArray, int _dataArrayLength, double _peakDefinitionCoefficient)
        {
            // Collects strict local maxima among the first _dataArrayLength points; an end point
            // needs only to beat its one neighbour, so at least two points are needed.
            List<Tuple<int, double>> peak = new List<Tuple<int, double>>();
            bool add;
            for (int a = _dataArray.GetLowerBound(0); a < _dataArrayLength; a++)
            {
                add = false;
                if (a == 0)
                {
                    if (_dataArray[a] > _dataArray[a + 1])
                    {
                        add = true;
                    }
                }
                else if (a == _dataArrayLength - 1)
                {
                    if (_dataArray[a - 1] < _dataArray[a])
                    {
                        add = true;
                    }
                }
                else
                {
                    if (_dataArray[a - 1] < _dataArray[a] && _dataArray[a] > _dataArray[a + 1])
                    {
                        add = true;
                    }
                }

                if (add)
                {
                    peak.Add(new Tuple<int, double>(a, _dataArray[a]));
                }
            }
            // A flat trace has no strict local maximum; its first point stands for the peak, so
            // the list is never empty.
            if (peak.Count == 0)
            {
                peak.Add(new Tuple<int, double>(_dataArray.GetLowerBound(0), _dataArray[_dataArray.GetLowerBound(0)]));
            }
            // Sorts the peaks highest first, then keeps those at or above min + (max − min) ×
            // coefficient over the found peaks. With peaks 10, 6 and 2 and a coefficient of 0.5,
            // the threshold is 6, leaving 10 and 6.
            Comparison<Tuple<int, double>> sorting = (a, b) => b.Item2.CompareTo(a.Item2);
            peak.Sort(sorting);
            double peakMinimum = (peak[0].Item2 - peak[peak.Count - 1].Item2) * _peakDefinitionCoefficient + peak[peak.Count - 1].Item2;
            // Stays at Count when no peak is below the threshold, so RemoveRange then removes
            // nothing.
            int removeStartIndex = peak.Count;
            for (int a = 0; a < peak.Count; a++)
            {
                if (peak[a].Item2 < peakMinimum)
                {
                    removeStartIndex = a;
                    break;
                }
            }
            peak.RemoveRange(removeStartIndex, peak.Count - removeStartIndex);
            return peak;
        }

        public static int Get_Peak_Item1(List<Tuple<int, double>> _peak, int _peakIndex)
        {
            // Returns the point of the peak at that rank, or the lowest kept peak when the rank
            // runs past the list.
            if (_peakIndex < _peak.Count)
            {
                return _peak[_peakIndex].Item1;
            }
            else
            {
                return _peak[_peak.Count - 1].Item1;
            }
        }

        /// <summary>
        /// Finds the nearest peak strictly on the chosen side. With peaks at 10, 40 and 70 and a
        /// current point of 50, left gives 40 and right gives 70. With no peak on that side, the
        /// current point comes back unchanged.
        /// </summary>
        public static int Get_Peak_Item1(List<Tuple<int, double>> _peak, bool _left, int _currentItem1)
        {
            int returnItem1 = _currentItem1;
            int closest = int.MaxValue;
            if (_left)
            {
                foreach (var tuple in _peak)
                {
                    if (tuple.Item1 < _currentItem1)
                    {
                        if ((_currentItem1 - tuple.Item1) < closest)
                        {
                            closest = _currentItem1 - tuple.Item1;
                            returnItem1 = tuple.Item1;
                        }
                    }
                }
            }
            else
            {
                foreach (var tuple in _peak)
                {
                    if (tuple.Item1 > _currentItem1)
                    {
                        if ((tuple.Item1 - _currentItem1) < closest)
                        {
                            closest = tuple.Item1 - _currentItem1;
                            returnItem1 = tuple.Item1;
                        }
                    }
                }
            }

            return returnItem1;
        }
    }
}
