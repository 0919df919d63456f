// Stand-in for the series objects of an outside charting ActiveX control: one class keeps the
// points of any series kind, and asShape / asArrow / asColorGrid give the kind-specific parts.
// Colours are OLE colours (0x00BBGGRR) as uint, like the host's.
using System;
using System.Collections.Generic;
using AxTeeChart;

namespace TeeChart
{
    internal struct ChartPoint
    {
        public double X, Y, X1, Y1;
        public bool Null;
        public string Label;
        public uint Color;
    }

    public class IMarks
    {
        private readonly AxTChart chart;
        private bool visible;

        internal IMarks(AxTChart chart) => this.chart = chart;

        /// <summary>While on, each point's mark (its Y value, or what OnGetSeriesMark makes of it) is drawn above it.</summary>
        public bool Visible { get { return visible; } set { visible = value; chart.Changed(); } }
        public ITeeFont Font { get; } = new ITeeFont();
    }

    /// <summary>
    /// Shape drawn in the box (X0, Y0)-(X1, Y1) with its text centred in it. A vertical line whose
    /// Y0 equals Y1 spans the whole plot height, a horizontal one whose X0 equals X1 the whole width.
    /// </summary>
    public class IShapeSeries
    {
        private readonly AxTChart chart;
        private double x0, x1, y0, y1;
        private EShapeStyle style;

        internal IShapeSeries(AxTChart chart)
        {
            this.chart = chart;
            Text = new IStrings(chart);
        }

        public double X0 { get { return x0; } set { x0 = value; chart.Changed(); } }
        public double X1 { get { return x1; } set { x1 = value; chart.Changed(); } }
        public double Y0 { get { return y0; } set { y0 = value; chart.Changed(); } }
        public double Y1 { get { return y1; } set { y1 = value; chart.Changed(); } }
        public EShapeStyle Style { get { return style; } set { style = value; chart.Changed(); } }
        /// <summary>When off, the shape is filled with the series colour.</summary>
        public bool Transparent { get; set; }
        public IStrings Text { get; }
        public ITeeFont Font { get; } = new ITeeFont();
    }

    public class IArrowSeries
    {
        private readonly ISeries series;

        internal IArrowSeries(ISeries series) => this.series = series;

        /// <summary>Length of the arrow head in pixels.</summary>
        public int ArrowHeight { get; set; } = 4;
        /// <summary>Width of the arrow head in pixels.</summary>
        public int ArrowWidth { get; set; } = 4;

        /// <summary>Adds an arrow from (x0, y0) to its head at (x1, y1).</summary>
        public int AddArrow(double x0, double y0, double x1, double y1, string label, uint color)
        {
            return series.Add(new ChartPoint { X = x0, Y = y0, X1 = x1, Y1 = y1, Label = label, Color = color });
        }
    }

    /// <summary>
    /// Grid of cells: cell i sits at X[i] on the bottom axis and Z[i] on the left axis, one axis
    /// unit wide and high, coloured by Y[i] from StartColor (lowest Y) over MidColor to EndColor.
    /// </summary>
    public class IColorGridSeries
    {
        private readonly AxTChart chart;
        internal double[] X = new double[0], Y = new double[0], Z = new double[0];

        internal IColorGridSeries(AxTChart chart) => this.chart = chart;

        public uint StartColor { get; set; } = 0xFFFFFF;
        public uint MidColor { get; set; } = 0xFF0000;
        public uint EndColor { get; set; } = 0x0000FF;

        /// <summary>Replaces all cells; the arrays are copied.</summary>
        public void AddArrayXYZ(object xArray, object yArray, object zArray)
        {
            double[] x = ISeries.ToDoubles(xArray, -1), y = ISeries.ToDoubles(yArray, -1), z = ISeries.ToDoubles(zArray, -1);
            lock (chart.Sync)
            {
                X = x ?? new double[0];
                Y = y ?? new double[0];
                Z = z ?? new double[0];
            }
            chart.Changed();
        }
    }

    public class ISeries
    {
        internal const uint DefaultColor = 0x20000000;
        private readonly AxTChart chart;
        internal readonly List<ChartPoint> Points = new List<ChartPoint>();
        private bool active = true;
        private uint color;

        internal ISeries(AxTChart chart, ESeriesClass kind, uint color)
        {
            this.chart = chart;
            SeriesType = kind;
            this.color = color;
            Marks = new IMarks(chart);
            asShape = new IShapeSeries(chart);
            asArrow = new IArrowSeries(this);
            asColorGrid = new IColorGridSeries(chart);
        }

        public ESeriesClass SeriesType { get; }
        public string Name { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public bool Active { get { return active; } set { active = value; chart.Changed(); } }
        public uint Color { get { return color; } set { color = value; chart.Changed(); } }
        /// <summary>Width of the lines of line series.</summary>
        public IPen LinePen { get; } = new IPen(0, true);
        public IMarks Marks { get; }
        public IShapeSeries asShape { get; }
        public IArrowSeries asArrow { get; }
        public IColorGridSeries asColorGrid { get; }

        public int Count { get { lock (chart.Sync) { return Points.Count; } } }

        public void Clear()
        {
            lock (chart.Sync)
                Points.Clear();
            chart.Changed();
        }

        internal int Add(ChartPoint point)
        {
            int index;
            lock (chart.Sync)
            {
                Points.Add(point);
                index = Points.Count - 1;
            }
            chart.Changed();
            return index;
        }

        /// <summary>Adds a point; a color of 0x20000000 draws it in the series colour.</summary>
        public int AddXY(double x, double y, string label, uint color)
        {
            return Add(new ChartPoint { X = x, Y = y, X1 = x, Y1 = y, Label = label, Color = color });
        }

        /// <summary>Adds a point that is not drawn but whose label can label the axis.</summary>
        public int AddNullXY(double x, double y, string label)
        {
            return Add(new ChartPoint { X = x, Y = y, X1 = x, Y1 = y, Null = true, Label = label, Color = DefaultColor });
        }

        /// <summary>
        /// Replaces the points with the first numPoints values of yArray; X comes from xArray, or is
        /// the point index when xArray is not an array (System.Reflection.Missing.Value).
        /// </summary>
        public void AddArray(int numPoints, object yArray, object xArray)
        {
            double[] y = ToDoubles(yArray, numPoints), x = ToDoubles(xArray, numPoints);
            lock (chart.Sync)
            {
                Points.Clear();
                for (int i = 0; i < y.Length; i++)
                {
                    double xi = x != null && i < x.Length ? x[i] : i;
                    Points.Add(new ChartPoint { X = xi, Y = y[i], X1 = xi, Y1 = y[i], Label = string.Empty, Color = DefaultColor });
                }
            }
            chart.Changed();
        }

        public double get_PointValue(int index)
        {
            lock (chart.Sync)
                return Points[index].Y;
        }

        public int CalcXPos(int valueIndex) => chart.Axis.Bottom.CalcPosValue(Points[valueIndex].X);

        /// <summary>Copies the first count (all when negative) values of any numeric array; null when not an array.</summary>
        internal static double[] ToDoubles(object values, int count)
        {
            Array array = values as Array;
            if (array == null)
                return null;
            int n = count < 0 ? array.Length : Math.Min(count, array.Length);
            double[] result = new double[n];
            if (array is double[])
                Array.Copy(array, result, n);
            else
            {
                for (int i = 0; i < n; i++)
                    result[i] = Convert.ToDouble(array.GetValue(i));
            }
            return result;
        }
    }
}
