/*
 * Manages the spectrum-analyzer overlays on a TeeChart control: marker readouts, peak lists for
 * automatic marker tracking, limit-line checks that can sound an alarm or stop the dongle, and
 * channel-power bands drawn as vertical lines, arrows and text labels. Markers, reference line,
 * limit lines and channel power keep their state in the shared MarkFunction,
 * ReferenceLineFunction, LimitLineFunction and ChannelPowerFunction holders. Trace data is picked
 * from the form's arrays by a trace index from 0 to 3. Get_tchSpectralAnalysis_Series_Index maps
 * that trace index to a chart series before any visibility flag or point count is read.
 * Channel-power overlays are rebuilt by deleting the old arrow, line and circle series and then
 * adding new ones per channel.
 */
using CustomizeButtons;
using DongleParameter;
using SpectrumAnalyzer;
using SpectrumAnalyzer.ChannelPower;
using SpectrumAnalyzer.LimitLine;
using SpectrumAnalyzer.Marker;
using SpectrumAnalyzer.ReferenceLine;
using System;
using System.Windows.Forms;
using TeeChart;
using System.Collections.Generic;
using Common;
using SystemFolder;
using Unit;
using System.Drawing;

namespace TSA
{
    public partial class MainForm : Form
    {
        #region TSA
        /// <summary>
        /// Adds a vertical-line shape series at each of _X1 and _X2. When an arrow is requested, it
        /// also adds an arrow series and a circle shape series that carries the label text. Every
        /// new series is reached as SeriesCount - 1, so this depends on
        /// Add_Series_to_SpectralAnalysis_TeeChart appending at the end of the series list.
        /// </summary>
        private void Make_One_Mark_Area(AxTeeChart.AxTChart _TeeChart, double _X1, double _X2, bool _bArrowExist, double _ArrowYValue, double _ArrowLength, ITeeFont _Font, string _MarksText)
        {
            Add_Series_to_SpectralAnalysis_TeeChart(_TeeChart, ESeriesClass.scShape, EShapeStyle.chasVertLine);
            _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X0 = _X1;
            _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X1 = _X1;

            Add_Series_to_SpectralAnalysis_TeeChart(_TeeChart, ESeriesClass.scShape, EShapeStyle.chasVertLine);
            _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X0 = _X2;
            _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X1 = _X2;

            if (_bArrowExist)
            {
                bool bDisplayTextOnArrow = false;
                Add_Series_to_SpectralAnalysis_TeeChart(_TeeChart, ESeriesClass.scArrow, null);

                // Converts the arrow head height into bottom-axis units by scaling it by axis
                // maximum over the maximum scanning point count, then by a tuning parameter. The
                // result is the narrowest gap that still has room for arrows between the two
                // lines.
                double ArrowWidth = _TeeChart.Series(_TeeChart.SeriesCount - 1).asArrow.ArrowHeight * (_TeeChart.Axis.Bottom.Maximum / Function.Return_Max_Value(DongleParameter.TSA2012.ScanningPoints)) * Constant.ArrowSeriesPara[1];
                // When the lines are too close, each arrow starts _ArrowLength outside the band
                // and points inward onto its line. For example, X1=100, X2=102 and length 10 give
                // arrows 90→100 and 112→102.
                if (Math.Abs(_X2 - _X1) < ArrowWidth)
                {
                    _TeeChart.Series(_TeeChart.SeriesCount - 1).asArrow.AddArrow(Math.Min(_X1, _X2) - _ArrowLength, _ArrowYValue, Math.Min(_X1, _X2), _ArrowYValue, string.Empty, _TeeChart.Series(_TeeChart.SeriesCount - 1).Color);
                    _TeeChart.Series(_TeeChart.SeriesCount - 1).asArrow.AddArrow(Math.Max(_X1, _X2) + _ArrowLength, _ArrowYValue, Math.Max(_X1, _X2), _ArrowYValue, string.Empty, _TeeChart.Series(_TeeChart.SeriesCount - 1).Color);
                    bDisplayTextOnArrow = false;
                }
                else
                {
                    // With enough room, two opposite arrows span the gap between the lines and
                    // together read as one double-headed arrow, so the label can sit at the band's
                    // centre.
                    _TeeChart.Series(_TeeChart.SeriesCount - 1).asArrow.AddArrow(_X2, _ArrowYValue, _X1, _ArrowYValue, string.Empty, _TeeChart.Series(_TeeChart.SeriesCount - 1).Color);
                    _TeeChart.Series(_TeeChart.SeriesCount - 1).asArrow.AddArrow(_X1, _ArrowYValue, _X2, _ArrowYValue, string.Empty, _TeeChart.Series(_TeeChart.SeriesCount - 1).Color);
                    bDisplayTextOnArrow = true;
                }
                

                // The circle shape only holds the label. X0 equals X1 and Y0 equals Y1, one axis
                // unit above the arrow line, so the shape is a point and only its text is seen.
                // The label goes to the midpoint, or to _X2 + _ArrowLength when the arrows point
                // inward.
                Add_Series_to_SpectralAnalysis_TeeChart(_TeeChart, ESeriesClass.scShape, EShapeStyle.chasCircle);
                if (bDisplayTextOnArrow)
                {
                    _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X0 = _X1 + (_X2 - _X1) / 2d;
                }
                else
                {
                    _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X0 = _X2 + _ArrowLength;
                }
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X1 = _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.X0;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Y1 = _ArrowYValue + 1d;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Y0 = _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Y1;

                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Bold = _Font.Bold;
                // The label colour comes from the new series, not from _Font. Every other font
                // attribute is copied from _Font.
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Color = _TeeChart.Series(_TeeChart.SeriesCount - 1).Color;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Italic = _Font.Italic;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Name = _Font.Name;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Size = _Font.Size;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Strikethrough = _Font.Strikethrough;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Font.Underline = _Font.Underline;
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Text.Clear();
                _TeeChart.Series(_TeeChart.SeriesCount - 1).asShape.Text.Add(_MarksText);
            }
        }

        /// <summary>
        /// Removes every arrow series and every shape series with vertical-line or circle style,
        /// including any such series not made by Make_One_Mark_Area. After each removal it breaks
        /// and rescans from index 0, because RemoveSeries shifts the indices of later series. The
        /// loop ends after a full pass that removes nothing.
        /// </summary>
        private void Delete_Marks_Areas(AxTeeChart.AxTChart _TeeChart)
        {
            bool bRemoveSeries = false;
            do
            {
                bRemoveSeries = false;
                for (int i = 0; i < _TeeChart.SeriesCount; i++)
                {
                    if (_TeeChart.Series(i).SeriesType == ESeriesClass.scArrow
                        || (_TeeChart.Series(i).SeriesType == ESeriesClass.scShape && _TeeChart.Series(i).asShape.Style == EShapeStyle.chasVertLine)
                        || (_TeeChart.Series(i).SeriesType == ESeriesClass.scShape && _TeeChart.Series(i).asShape.Style == EShapeStyle.chasCircle))
                    {
                        _TeeChart.RemoveSeries(i);
                        bRemoveSeries = true;
                        break;
                    }
                }
            } while (bRemoveSeries);
        }

        /// <summary>
        /// Builds a name as _seriesName + "_" + a random number from 1000 to 9999, for example
        /// "Peak_4821". It draws again until no existing series has that name.
        /// </summary>
        private string Get_Series_Name(AxTeeChart.AxTChart _TeeChart, string _seriesName)
        {
            bool bSuccess = true;
            string seriesName = string.Empty;
            do
            {
                bSuccess = true;
                seriesName = _seriesName + "_" + new Random().Next(1000, 10000);
                for (int i = 0; i < _TeeChart.SeriesCount; i++)
                {
                    if (seriesName == _TeeChart.Series(i).Name.ToString())
                    {
                        bSuccess = false;
                    }
                }
            } while (!bSuccess);
            return seriesName;
        }

        /// <summary>
        /// Scrolling moves the visible area, so the display-area layout is worked out again for the
        /// chart that scrolled.
        /// </summary>
        private void tchSpectralAnalysis_OnScroll(object sender, EventArgs e)
        {
            Locate_TeeChart_DisplayArea(tchSpectralAnalysis, null);
        }
        private void tchEVM_OnScroll(object sender, EventArgs e)
        {
            Locate_Demod_DisplayArea(tchEVM, new Size(0, 0), 2);
        }
        private void tchConstellation_OnScroll(object sender, EventArgs e)
        {
            Locate_Demod_DisplayArea(tchConstellation, new Size(0, 0), 2);
        }

        /// <summary>
        /// Makes a new reference line sized to the maximum scanning point count and clears the
        /// Transparent series that draws it. The series' active flag is then set from the new
        /// line's Enable, so the chart matches the reset state.
        /// </summary>
        private void ReferenceLine_Initialize()
        {
            ReferenceLineFunction.ReferenceLine = new ReferenceLineInfo(Function.Return_Max_Value(DongleParameter.TSA2012.ScanningPoints));
            tchSpectralAnalysis.Series((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent).Clear();
            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent, ReferenceLineFunction.ReferenceLine.Enable);
        }

        /// <summary>
        /// Gives each point's mark label the marker name that MarkFunction finds for this series
        /// and point index. While the Density series flag is set, every label is blank.
        /// </summary>
        private void tchSpectralAnalysis_OnGetSeriesMark(object sender, AxTeeChart.ITChartEvents_OnGetSeriesMarkEvent e)
        {
            if (!SpectralAnalysisNormalSeriesActiveFlag[(int)SpectralAnalysisNormalSeries.Density])
            {
                e.markText = MarkFunction.Return_Marker_Name(MarkFunction.MarkerOfSpectrumAnalyzer, ((AxTeeChart.AxTChart)sender).Series(e.seriesIndex).Name, e.valueIndex);
            }
            else
            {
                e.markText = string.Empty;
            }
        }

        /// <summary>
        /// Maps a marker's trace index to a chart series index: 0 to Raw, 1 to 3, 2 to 4, 3 to
        /// Transparent, and any other value to 0. ChannelPowerIsEnable uses the same mapping, and
        /// Get_DataArray and Get_Peak_List use the same 0 to 3 numbering.
        /// </summary>
        private int Get_tchSpectralAnalysis_Series_Index(int _MarkSeriesIndex)
        {
            if (_MarkSeriesIndex == 0)
            {
                return (int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw;
            }
            else if (_MarkSeriesIndex == 1)
            {
                return 3;
            }
            else if (_MarkSeriesIndex == 2)
            {
                return 4;
            }
            else if (_MarkSeriesIndex == 3)
            {
                return (int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Moves the current marker to the click position, but only when the marker is visible and
        /// in manual mode (tracking index 0). It picks the first point whose pixel x lies right of
        /// the click. For example, points at pixels 10, 20 and 30 with a click at 25 give index 2.
        /// </summary>
        private void tchSpectralAnalysis_OnMouseDown(object sender, AxTeeChart.ITChartEvents_OnMouseDownEvent e)
        {
            int Series_Index = Get_tchSpectralAnalysis_Series_Index(MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].SeriesIndex);
            if (Is_Marks_Visible(CurrentMarksIndex) && MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].AutomaticTrackingFunctionIndex == 0)
            {
                if (((AxTeeChart.AxTChart)sender).Series(Series_Index).Count != 0)
                {
                    // Starts from the last point, so a click right of every point lands on the
                    // final one.
                    MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = ((AxTeeChart.AxTChart)sender).Series(Series_Index).Count - 1;
                    for (int i = 0; i < ((AxTeeChart.AxTChart)sender).Series(Series_Index).Count; i++)
                    {
                        if (e.x < ((AxTeeChart.AxTChart)sender).Series(Series_Index).CalcXPos(i))
                        {
                            MarkFunction.MarkerOfSpectrumAnalyzer[CurrentMarksIndex].ValueIndex = i;
                            break;
                        }
                    }
                    // The display is refreshed only when the marker actually moved, meaning the
                    // series had points.
                    Update_Spectral_Analysis_TeeChart_Display_Area();
                }
            }
        }

        /// <summary>
        /// The x value is the frequency at the marker's point index. For VSA2017 dongles it is
        /// divided by the frequency resolution ratio. The marker's Value is set to x rounded to an
        /// unsigned integer, so the readout and the stored value agree.
        /// </summary>
        private void Get_Marks_Coordinate(int _marksIndex, ref double _x, ref double _y)
        {
            _x = System.Convert.ToDouble(FrequencyArray[MarkFunction.MarkerOfSpectrumAnalyzer[_marksIndex].ValueIndex]);
            if (Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
            {
                _x = _x / System.Convert.ToDouble(DongleParameter.VSA2017.FrequencyResolutionRatio);
            }
            MarkFunction.MarkerOfSpectrumAnalyzer[_marksIndex].Value = Convert.ToUInt64(_x);

            // For trace indices 0 to 3 this buffer is replaced by Get_DataArray. For any other
            // index it stays zero-filled, so y reads 0.
            double[] DataArray = new double[Function.Return_Max_Value(DongleParameter.TSA2012.ScanningPoints)];
            Get_DataArray(MarkFunction.MarkerOfSpectrumAnalyzer[_marksIndex].SeriesIndex, ref DataArray);
            _y = DataArray[MarkFunction.MarkerOfSpectrumAnalyzer[_marksIndex].ValueIndex];
        }

        /// <summary>
        /// Rebinds DataArray to the existing trace array without copying it, so callers read the
        /// live data. For an index outside 0 to 3, the caller's array is left as it was.
        /// </summary>
        private void Get_DataArray(int _seriesIndex, ref double[] DataArray)
        {
            if (_seriesIndex == 0)
            {
                DataArray = dblRawData;
            }
            else if (_seriesIndex == 1)
            {
                DataArray = dblAverageData;
            }
            else if (_seriesIndex == 2)
            {
                DataArray = dblMaxData;
            }
            else if (_seriesIndex == 3)
            {
                DataArray = ReferenceLineFunction.ReferenceLine.DataArray;
            }
        }

        /// <summary>
        /// Returns the cached peak list for a trace index from 0 to 3, or null for any other index.
        /// Input_Peak_List stores into the same four fields.
        /// </summary>
        private List<Tuple<int, double>> Get_Peak_List(int _seriesIndex)
        {
            if (_seriesIndex == 0)
            {
                return PeakOfCurrent;
            }
            else if (_seriesIndex == 1)
            {
                return PeakOfAverage;
            }
            else if (_seriesIndex == 2)
            {
                return PeakOfMax;
            }
            else if(_seriesIndex == 3)
            {
                return PeakOfRef;
            }
            else
            {
                return null;
            }
        }

        private void Input_Peak_List(int _seriesIndex, List<Tuple<int, double>> _peak)
        {
            if (_seriesIndex == 0)
            {
                PeakOfCurrent = _peak;
            }
            else if (_seriesIndex == 1)
            {
                PeakOfAverage = _peak;
            }
            else if (_seriesIndex == 2)
            {
                PeakOfMax = _peak;
            }
            else if (_seriesIndex == 3)
            {
                PeakOfRef = _peak;
            }
        }

        /// <summary>
        /// Looks up a peak by its sequence number in the trace's cached list.
        /// Marks_Automatic_Tracking uses the value that Get_Peak_Item1 returns as a marker point
        /// index.
        /// </summary>
        private int Get_Peak_Index(int _seriesIndex, int _seq)
        {
            List<Tuple<int, double>> Peak = Get_Peak_List(_seriesIndex);
            return MarkFunction.Get_Peak_Item1(Peak, _seq);
        }

        /// <summary>
        /// Looks up a peak by direction, left or right of _currentIndex, in the trace's cached
        /// list, using MarkFunction.Get_Peak_Item1.
        /// </summary>
        private int Get_Peak_Index(int _seriesIndex, bool _left, int _currentIndex)
        {
            List<Tuple<int, double>> Peak = Get_Peak_List(_seriesIndex);
            return MarkFunction.Get_Peak_Item1(Peak, _left, _currentIndex);
        }
        /// <summary>
        /// Rebuilds and caches the peak list for one trace. It uses the current dongle's point
        /// count and PeakCoefficient. The locally allocated array is used only when the trace index
        /// is outside 0 to 3.
        /// </summary>
        private void Calculate_Peak(int _seriesIndex)
        {
            int PointAmount = DongleParameter.TSA.Return_Point_Amount(curTSADongle);
            double[] DataArray = new double[PointAmount];
            Get_DataArray(_seriesIndex, ref DataArray);
            List<Tuple<int, double>> Peak = MarkFunction.Make_Peak_List(DataArray, PointAmount, PeakCoefficient);
            Input_Peak_List(_seriesIndex, Peak);
        }

        /// <summary>
        /// Writes one "Item1,Item2" line per peak, for example "120,-45.3". The numbers are
        /// formatted with the current culture.
        /// </summary>
        private void Write_Peak_to_File(string _FilePath, List<Tuple<int, double>> Peak)
        {
            System.IO.StreamWriter StreamWriter = new System.IO.StreamWriter(_FilePath);
            foreach (Tuple<int, double> tuple in Peak)
            {
                StreamWriter.WriteLine(tuple.Item1.ToString() + "," + tuple.Item2.ToString());
            }
            StreamWriter.Close();
        }

        /// <summary>
        /// For each visible marker with a non-zero tracking index, the marker jumps to peak number
        /// trackingIndex - 1 of its trace. PeakFlag records the traces already handled, so each
        /// trace's peaks are computed at most once per call. For example, two markers on trace 1
        /// with tracking indices 1 and 2 share one computation and land on peaks 0 and 1.
        /// </summary>
        private void Marks_Automatic_Tracking()
        {
            List<int> PeakFlag = new List<int>();
            for (int i = MarkFunction.MarkerOfSpectrumAnalyzer.GetLowerBound(0); i < MarkFunction.MarkerOfSpectrumAnalyzer.Length; i++)
            {
                if (Is_Marks_Visible(i))
                {
                    if (MarkFunction.MarkerOfSpectrumAnalyzer[i].AutomaticTrackingFunctionIndex != 0)
                    {
                        bool bIsCalculatePeak = true;
                        for (int j = 0; j < PeakFlag.Count; j++)
                        {
                            if (MarkFunction.MarkerOfSpectrumAnalyzer[i].SeriesIndex == PeakFlag[j])
                            {
                                bIsCalculatePeak = false;
                                break;
                            }
                        }
                        if (bIsCalculatePeak)
                        {
                            PeakFlag.Add(MarkFunction.MarkerOfSpectrumAnalyzer[i].SeriesIndex);
                            Calculate_Peak(MarkFunction.MarkerOfSpectrumAnalyzer[i].SeriesIndex);
                        }
                        MarkFunction.MarkerOfSpectrumAnalyzer[i].ValueIndex = Get_Peak_Index(MarkFunction.MarkerOfSpectrumAnalyzer[i].SeriesIndex, MarkFunction.MarkerOfSpectrumAnalyzer[i].AutomaticTrackingFunctionIndex - 1);
                    }
                }
            }
        }

        /// <summary>
        /// A marker counts as visible only when it is enabled and the chart series for its trace is
        /// active. Every readout, the click handler and tracking check this first.
        /// </summary>
        private bool Is_Marks_Visible(int _marksIndex)
        {
            int Series_Index = Get_tchSpectralAnalysis_Series_Index(MarkFunction.MarkerOfSpectrumAnalyzer[_marksIndex].SeriesIndex);
            if (MarkFunction.MarkerOfSpectrumAnalyzer[_marksIndex].Enable && SpectralAnalysisNormalSeriesActiveFlag[Series_Index])
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each visible marker whose trace has points adds "Name#Freq: value unit#Ampl:
        /// y#traceIndex" followed by the separator. The unit is chosen from the size of the
        /// frequency.
        /// </summary>
        private string Get_Marks_Infomation_String()
        {
            string str = string.Empty;
            for (int i = MarkFunction.MarkerOfSpectrumAnalyzer.GetLowerBound(0); i < MarkFunction.MarkerOfSpectrumAnalyzer.Length; i++)
            {
                if (Is_Marks_Visible(i))
                {
                    // Each marker is shown only once its own trace holds data.
                    int Series_Index = Get_tchSpectralAnalysis_Series_Index(MarkFunction.MarkerOfSpectrumAnalyzer[i].SeriesIndex);
                    if (tchSpectralAnalysis.Series(Series_Index).Count != 0)
                    {
                        double x = 0d, y = 0d;
                        Get_Marks_Coordinate(i, ref x, ref y);
                        string XUnit = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, x);
                        str += MarkFunction.MarkerOfSpectrumAnalyzer[i].Name + "#"
                                + "Freq: " + UnitConversion.ReturnValueWithUnit(x, XUnit) + " " + XUnit + '#'
                                + "Ampl: " + y.ToString("0.##") + '#'
                                + MarkFunction.MarkerOfSpectrumAnalyzer[i].SeriesIndex + Constant.SeparatorString;
                    }
                }
            }
            // Drops the final character, where the last marker's separator ends. An empty string
            // comes back when no marker qualified.
            if (str.Length != 0)
            {
                return str.Substring(0, str.Length - 1);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds one entry per enabled delta marker, but only when its start and end markers are
        /// different, share a trace, are both visible, and that trace has points. The entry is "End
        /// - Start#Freq: ...#Ampl: ...#traceIndex", and entries are joined and trimmed as in
        /// Get_Marks_Infomation_String.
        /// </summary>
        private string Get_DeltaMarks_Infomation_String()
        {
            string str = string.Empty;
            for (int i = MarkFunction.DeltaMarkerOfSpectrumAnalyzer.GetLowerBound(0); i < MarkFunction.DeltaMarkerOfSpectrumAnalyzer.Length; i++)
            {
                if (MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].Enable)
                {
                    if (MarkFunction.MarkerOfSpectrumAnalyzer[MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex].SeriesIndex == MarkFunction.MarkerOfSpectrumAnalyzer[MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].EndMarkerIndex].SeriesIndex)
                    {
                        if (Is_Marks_Visible(MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex) && Is_Marks_Visible(MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].EndMarkerIndex))
                        {
                            if (MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex != MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].EndMarkerIndex)
                            {
                                int Series_Index = Get_tchSpectralAnalysis_Series_Index(MarkFunction.MarkerOfSpectrumAnalyzer[MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex].SeriesIndex);
                                if (tchSpectralAnalysis.Series(Series_Index).Count != 0)
                                {
                                    double x1 = 0d, y1 = 0d, x2 = 0d, y2 = 0d;
                                    // x1 and y1 belong to the end marker and x2 and y2 to the
                                    // start marker, so the reported difference is end minus start.
                                    Get_Marks_Coordinate(MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].EndMarkerIndex, ref x1, ref y1);
                                    Get_Marks_Coordinate(MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex, ref x2, ref y2);
                                    double dblXCoordinate = 0d;
                                    string XSymbol = string.Empty;
                                    // The frequency difference is kept positive so the unit is
                                    // chosen from its size, and a "-" prefix is added when end is
                                    // below start. For example, x1=1000 and x2=1500 give 500 shown
                                    // with "-". The amplitude difference keeps its own sign.
                                    if (x1 >= x2)
                                    {
                                        dblXCoordinate = x1 - x2;
                                    }
                                    else
                                    {
                                        dblXCoordinate = x2 - x1;
                                        XSymbol = "-";
                                    }
                                    double dblYCoordinate = y1 - y2;
                                    string XUnit = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, dblXCoordinate);
                                    str += MarkFunction.MarkerOfSpectrumAnalyzer[MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].EndMarkerIndex].Name + " - " + MarkFunction.MarkerOfSpectrumAnalyzer[MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex].Name + "#"
                                            + "Freq: " + XSymbol + UnitConversion.ReturnValueWithUnit(dblXCoordinate, XUnit).ToString("0.##") + XUnit + '#'
                                            + "Ampl: " + dblYCoordinate.ToString("0.##") + '#'
                                            + MarkFunction.MarkerOfSpectrumAnalyzer[MarkFunction.DeltaMarkerOfSpectrumAnalyzer[i].StartMarkerIndex].SeriesIndex + Constant.SeparatorString;
                                }
                            }
                        }
                    }
                }
            }
            if (str.Length != 0)
            {
                return str.Substring(0, str.Length - 1);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces the limit-line settings with a new LimitLineInfo. It clears bAlarmSoundRunning
        /// so the next violation can start the alarm again, and sets the upper and lower limit
        /// series active flags from the new enables.
        /// </summary>
        private void LimitLine_Initialize()
        {
            LimitLineFunction.LimitLines = new LimitLineInfo();
            bAlarmSoundRunning = false;
            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.UpperLimitTransparent, LimitLineFunction.LimitLines.LimitLineUpperLimitEnable);
            Set_Series_Active_And_Flag((int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.LowerLimitTransparent, LimitLineFunction.LimitLines.LimitLineLowerLimitEnable);
        }

        /// <summary>
        /// Shows a .txt file picker in this dongle's limit-line folder and loads the chosen file
        /// into both arrays, sized to the dongle's point count. It returns message 1 on success and
        /// message 2 on failure. On cancel it returns an empty string, so callers can tell a cancel
        /// from a result.
        /// </summary>
        private string Input_LimitLineArray(ref double[] _LimitLineSourceArray, ref double[] _LimitLineDestArray)
        {
            OpenFileDialog OpenFile = FoldersOperation.OpenFileDialog_Initialize(FoldersOperation.LimitLineFolderPath + FoldersOperation.Get_SubDirectory_Path(string.Empty, curTSADongle), "Text File|*.txt");
            if (OpenFile.ShowDialog() == DialogResult.OK)
            {
                UInt32 PointAmount = DongleParameter.TSA.Return_Point_Amount(curTSADongle);
                if (LimitLineFunction.Make_LimitLine_Array_From_File(OpenFile.FileName, ref _LimitLineSourceArray, ref _LimitLineDestArray, PointAmount))
                {
                    return Constant.MessageText[1];
                }
                else
                {
                    return Constant.MessageText[2];
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks one sample against the limit lines. DetectorMode 0 fails below the lower line, 1
        /// fails above the upper line, and 2 fails outside either line. Any other mode never fails.
        /// For example, in mode 2 with upper -20 and lower -60, a sample of -15 fails. A failure
        /// returns the alarm text with frequency and value. A pass returns an empty string.
        /// </summary>
        private string Get_LimitLine_Result_String(double _data, int _index, LimitLineInfo _LimitLine)
        {
            bool bIsInvalidValue = false;
            if (_LimitLine.DetectorMode == 0)
            {
                if (_data < _LimitLine.LimitLineLowerLimitDestinationArray[_index])
                {
                    bIsInvalidValue = true;
                }
            }
            else if (_LimitLine.DetectorMode == 1)
            {
                if (_data > _LimitLine.LimitLineUpperLimitDestinationArray[_index])
                {
                    bIsInvalidValue = true;
                }
            }
            else if (_LimitLine.DetectorMode == 2)
            {
                if (_data > _LimitLine.LimitLineUpperLimitDestinationArray[_index] || _data < _LimitLine.LimitLineLowerLimitDestinationArray[_index])
                {
                    bIsInvalidValue = true;
                }
            }
            string str = string.Empty;
            if (bIsInvalidValue)
            {
                str = LimitLineFunction.LimitLineAlarmText;
                // As in Get_Marks_Coordinate, only the second product's frequencies are scaled by
                // the resolution ratio.
                double x = Convert.ToDouble(FrequencyArray[_index]) / (Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017] ? Convert.ToDouble(DongleParameter.VSA2017.FrequencyResolutionRatio) : 1d);
                string XUnit = UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, x);
                str += " " + UnitConversion.ReturnValueWithUnit(x, XUnit) + XUnit + "  " + _data.ToString("0.##");
                if (_LimitLine.AlarmSound)
                {
                    if (!bAlarmSoundRunning)
                    {
                        // The sound starts only while no alarm is marked as running. The flag is
                        // cleared only by LimitLine_Initialize, so repeated violations do not
                        // restart playback.
                        bAlarmSoundRunning = Convert.ToBoolean(Function.Play_Sound_File(System.Environment.CurrentDirectory + "\\alarm.wav", false, true));
                    }
                }
                if (_LimitLine.AutoStop)
                {
                    Stop_TSA2015_Dongle(curTSADongle);
                    // After stopping the dongle, the mask keeps the low 15 bits of ptlMode and
                    // clears the top bit. For example, 0x8003 becomes 0x0003.
                    curTSADongle.VSA2017Para.ptlMode = Convert.ToUInt16(curTSADongle.VSA2017Para.ptlMode & 0x7fff);
                    // The master switch button text is refreshed through BeginInvoke. That queues
                    // the update on the form's thread instead of running it inline.
                    BeginInvoke(new MethodInvoker(() => btnSystem[btnSystem.Length - 1].Text = AllButtons.Return_Master_Switch_Button_Text(curTSADongle)));
                }
            }
            return str;
        }

        /// <summary>
        /// Makes new channel-power settings for the current dongle, then clears old overlays and
        /// resets the working variables.
        /// </summary>
        private void ChannelPower_Initialize()
        {
            ChannelPowerFunction.ChannelPower = new ChannelPowerInfo(curTSADongle);
            ChannelPower_Function_Initialize(tchSpectralAnalysis);
        }

        /// <summary>
        /// Old arrow, line and circle series are deleted before the variables are reset, so a later
        /// redraw starts from an empty overlay.
        /// </summary>
        private void ChannelPower_Function_Initialize(AxTeeChart.AxTChart _TeeChart)
        {
            Delete_Marks_Areas(_TeeChart);
            ChannelPowerFunction.ChannelPower_Variable_Initialize(ChannelPowerFunction.ChannelPower);
        }

        /// <summary>
        /// True only when channel power is enabled and the chart series for its chosen trace is
        /// active. The trace-to-series mapping is the same as in
        /// Get_tchSpectralAnalysis_Series_Index.
        /// </summary>
        private bool ChannelPowerIsEnable()
        {
            if (ChannelPowerFunction.ChannelPower.Enable)
            {
                if ((SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw] && ChannelPowerFunction.ChannelPower.SeriesIndex == 0) ||
                    (SpectralAnalysisNormalSeriesActiveFlag[3] && ChannelPowerFunction.ChannelPower.SeriesIndex == 1) ||
                    (SpectralAnalysisNormalSeriesActiveFlag[4] && ChannelPowerFunction.ChannelPower.SeriesIndex == 2) ||
                    (SpectralAnalysisNormalSeriesActiveFlag[(int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Transparent] && ChannelPowerFunction.ChannelPower.SeriesIndex == 3))
                {
                    return true;
                }
            }
            return false;
        }

        private void Make_ChannelPower_Chart_Areas(AxTeeChart.AxTChart _TeeChart, ChannelPowerInfo _ChannelPower)
        {
            // The bottom axis is split into ChannelNumber equal slots. In each slot the signal
            // band takes the middle SignalBandWidth/ChannelBandWidth share, with an equal gap on
            // each side. For example, axis maximum 401, 3 channels, channel width 10 and signal
            // width 6 give an edge of (400/3)*2/10 ≈ 26.67, which rounds to 27, and a width of 80.
            int ChannelChartAreaEdge = Convert.ToInt32(((_TeeChart.Axis.Bottom.Maximum - 1) / _ChannelPower.ChannelNumber) * ((_ChannelPower.ChannelBandWidth - _ChannelPower.SignalBandWidth) / 2) / _ChannelPower.ChannelBandWidth);
            int ChannelChartAreaWidth = Convert.ToInt32(((_TeeChart.Axis.Bottom.Maximum - 1) / _ChannelPower.ChannelNumber) * _ChannelPower.SignalBandWidth / _ChannelPower.ChannelBandWidth);
            int[,] ChannelChartAreaPoints = new int[_ChannelPower.ChannelNumber, 2];

            double dblArrowYValue = 0;
            double dblArrowLength = ChannelChartAreaEdge * Constant.ArrowSeriesPara[2];
            for (int i = ChannelChartAreaPoints.GetLowerBound(0) ; i < ChannelChartAreaPoints.GetLength(0) ; i++)
            {
                // Slot starts use the full axis maximum. With the numbers above, the bands begin
                // at 27, 161 and 294 and end at 107, 241 and 374. Each start and end pair is
                // appended to ChannelPower.Coordinate.
                ChannelChartAreaPoints[i, 0] = Convert.ToInt32(((_TeeChart.Axis.Bottom.Maximum) / _ChannelPower.ChannelNumber) * i + ChannelChartAreaEdge);
                ChannelChartAreaPoints[i, 1] = ChannelChartAreaPoints[i, 0] + ChannelChartAreaWidth;
                ChannelPowerFunction.ChannelPower.Coordinate.Add(ChannelChartAreaPoints[i, 0]);
                ChannelPowerFunction.ChannelPower.Coordinate.Add(ChannelChartAreaPoints[i, 1]);
                // The arrows sit a fixed fraction of the left-axis range below its top, so they
                // follow the current vertical scale.
                dblArrowYValue = _TeeChart.Axis.Left.Maximum - (_TeeChart.Axis.Left.Maximum - _TeeChart.Axis.Left.Minimum) * Constant.ArrowSeriesPara[3];
                // Labels are numbered around the centre channel. With 3 channels, (3 - 1) / 2 = 1,
                // so the labels are CH-1, CH0 and CH1.
                Make_One_Mark_Area(_TeeChart, ChannelChartAreaPoints[i, 0], ChannelChartAreaPoints[i, 1], true, dblArrowYValue, dblArrowLength, tchSpectralAnalysis.Series((int)SpectralAnalysisNormalSeries.Density).Marks.Font, "CH" + (i - (_ChannelPower.ChannelNumber - 1) / 2));
            }
        }

        /// <summary>
        /// Clears the old overlays, then works out the RBW factor and draws the channel bands, but
        /// only when the channel settings are valid for the current span. Only VSA2017 and TSA2012
        /// dongles are handled. For any other product nothing is drawn.
        /// </summary>
        private void Start_ChannelPower_Function(AxTeeChart.AxTChart _TeeChart, DongleParameter.TSADongleInfo _TSADongle, ChannelPowerInfo _ChannelPower)
        {
            ChannelPower_Function_Initialize(_TeeChart);
            if (Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
            {
                if (ChannelPowerFunction.IsChannelPowerValid(_TSADongle.VSA2017Para.SpanFrequency, ChannelPowerFunction.ChannelPower))
                {
                    double dblPointAmount = _TSADongle.VSA2017Para.ptlTxPoints;
                    if (DongleParameter.VSA2017.Get_Dongle_Working_Mode(_TSADongle) != DongleParameter.VSA2017.DongleWorkingMode.PLL)
                    {
                        dblPointAmount = DongleParameter.VSA2017.FFTDisplayPoints;
                    }
                    // Outside PLL mode the FFT display point count replaces the transmit point
                    // count. For example, a 10 MHz span over 1001 points gives a 10 kHz step.
                    double dblStepFrequency = Convert.ToDouble(_TSADongle.VSA2017Para.SpanFrequency) / (dblPointAmount - 1);
                    ChannelPowerFunction.ChannelPower.rbwFactor = ChannelPowerFunction.Return_RBW_Factor(_TSADongle.VSA2017Para.RBW, dblStepFrequency);
                    Make_ChannelPower_Chart_Areas(_TeeChart, _ChannelPower);
                }
            }
            else if (Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
            {
                // For TSA2012 the span is Step × (Points - 1). The RBW factor is
                // 10·log10(RBW/Step) in dB, so an RBW of 100 kHz with a 10 kHz step gives 10.
                if (ChannelPowerFunction.IsChannelPowerValid(Convert.ToUInt64(_TSADongle.TSA2012Para.Step) * (_TSADongle.TSA2012Para.Points - 1), ChannelPowerFunction.ChannelPower))
                {
                    ChannelPowerFunction.ChannelPower.rbwFactor = 10d * Math.Log10((double)DongleParameter.TSA2012.Return_RBW_Value(DongleParameter.TSA2012.Return_RBW_Index(_TSADongle), true) / _TSADongle.TSA2012Para.Step);
                    Make_ChannelPower_Chart_Areas(_TeeChart, _ChannelPower);
                }
            }
        }
        #endregion
    }
}
