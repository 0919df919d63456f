// Stand-in for the property objects of an outside charting ActiveX control (fonts, pens, titles,
// axes, panel, walls, scroll, export and import). They are plain classes that keep the names of
// the host's interfaces, because the program writes those names (e.g. ITeeFont).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using AxTeeChart;

namespace TeeChart
{
    public class ITeeFont
    {
        public string Name { get; set; } = "Arial";
        public int Size { get; set; } = 8;
        public uint Color { get; set; } = 0;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikethrough { get; set; }

        internal Font Create()
        {
            FontStyle style = (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0)
                | (Underline ? FontStyle.Underline : 0) | (Strikethrough ? FontStyle.Strikeout : 0);
            return new Font(Name, System.Math.Max(1, Size), style, GraphicsUnit.Point);
        }

        internal ITeeFont Copy() => (ITeeFont)MemberwiseClone();
    }

    public class IPen
    {
        public uint Color { get; set; }
        public EChartPenStyle Style { get; set; } = EChartPenStyle.psSolid;
        public EPenEndStyle EndStyle { get; set; } = EPenEndStyle.esRound;
        public bool Visible { get; set; } = true;
        public int Width { get; set; } = 1;

        internal IPen(uint color, bool visible)
        {
            Color = color;
            Visible = visible;
        }

        internal Pen Create()
        {
            Pen pen = new Pen(Style == EChartPenStyle.psClear ? System.Drawing.Color.Transparent : AxTChart.ToColor(Color), System.Math.Max(1, Width));
            switch (Style)
            {
                case EChartPenStyle.psDash: pen.DashStyle = DashStyle.Dash; break;
                case EChartPenStyle.psDot: pen.DashStyle = DashStyle.Dot; break;
                case EChartPenStyle.psDashDot: pen.DashStyle = DashStyle.DashDot; break;
                case EChartPenStyle.psDashDotDot: pen.DashStyle = DashStyle.DashDotDot; break;
                case EChartPenStyle.psSmallDots: pen.DashPattern = new float[] { 1f, 2f }; break;
            }
            return pen;
        }
    }

    /// <summary>A list of text lines; the indexer also exists as get_Item/set_Item as the code calls it.</summary>
    public class IStrings
    {
        private readonly AxTChart chart;
        internal readonly List<string> Lines = new List<string>();

        internal IStrings(AxTChart chart) => this.chart = chart;

        public int Count { get { return Lines.Count; } }

        [IndexerName("Strings")]
        public string this[int index]
        {
            get { return Lines[index]; }
            set { Lines[index] = value; chart.Changed(); }
        }

        public string get_Item(int index) { return this[index]; }

        public void set_Item(int index, string value) { this[index] = value; }

        public int Add(string text)
        {
            Lines.Add(text);
            chart.Changed();
            return Lines.Count - 1;
        }

        public void Clear()
        {
            Lines.Clear();
            chart.Changed();
        }
    }

    public class ITitles
    {
        private readonly AxTChart chart;
        private bool visible = true;

        internal ITitles(AxTChart chart, uint color)
        {
            this.chart = chart;
            Text = new IStrings(chart);
            Font.Color = color;
        }

        public IStrings Text { get; }
        public ITeeFont Font { get; } = new ITeeFont();
        public ETitleAlignment Alignment { get; set; } = ETitleAlignment.taCenter;
        public bool Visible { get { return visible; } set { visible = value; chart.Changed(); } }
    }

    public class IAxisTitle
    {
        public string Caption { get; set; } = string.Empty;
        public bool Visible { get; set; } = true;
        public ITeeFont Font { get; } = new ITeeFont();
    }

    public class IAxisLabelsItem
    {
        internal IAxisLabelsItem(double value, string text, ITeeFont font)
        {
            Value = value;
            Text = text;
            Font = font;
        }

        public double Value { get; set; }
        public string Text { get; set; }
        public ITeeFont Font { get; }
    }

    /// <summary>Axis label settings plus the custom labels; while custom labels exist only they are drawn.</summary>
    public class IAxisLabels
    {
        private readonly AxTChart chart;
        internal readonly List<IAxisLabelsItem> Items = new List<IAxisLabelsItem>();

        internal IAxisLabels(AxTChart chart) => this.chart = chart;

        public ITeeFont Font { get; } = new ITeeFont();
        public EAxisLabelStyle Style { get; set; } = EAxisLabelStyle.talAuto;
        public EAxisLabelAlign Align { get; set; } = EAxisLabelAlign.laDefault;
        public int Angle { get; set; }
        public bool OnAxis { get; set; } = true;
        public bool Visible { get; set; } = true;

        public IAxisLabelsItem this[int index] { get { return Items[index]; } }

        public int Count() { return Items.Count; }

        public int Add(double value, string text)
        {
            Items.Add(new IAxisLabelsItem(value, text, Font.Copy()));
            chart.Changed();
            return Items.Count - 1;
        }

        public void Clear()
        {
            Items.Clear();
            chart.Changed();
        }
    }

    public class IAxis
    {
        private readonly AxTChart chart;
        private double minimum, maximum = 100d, increment;
        internal readonly bool Horizontal;
        internal readonly string Name;

        internal IAxis(AxTChart chart, string name, bool horizontal)
        {
            this.chart = chart;
            Name = name;
            Horizontal = horizontal;
            Labels = new IAxisLabels(chart);
        }

        public double Minimum { get { return minimum; } set { minimum = value; chart.Changed(); } }
        public double Maximum { get { return maximum; } set { maximum = value; chart.Changed(); } }
        /// <summary>Step between labels and grid lines; 0 picks a step of about a tenth of the range.</summary>
        public double Increment { get { return increment; } set { increment = value; chart.Changed(); } }
        /// <summary>Kept only: the range is always Minimum..Maximum.</summary>
        public bool Automatic { get; set; } = true;
        public bool AutomaticMaximum { get; set; } = true;
        public bool AutomaticMinimum { get; set; } = true;
        public bool Inverted { get; set; }
        public bool Visible { get; set; } = true;
        public bool Otherside { get; set; }
        public bool TickOnLabelsOnly { get; set; } = true;
        public int TickLength { get; set; } = 4;
        public int MinorTickCount { get; set; } = 3;
        public int MinorTickLength { get; set; } = 2;
        public int TitleSize { get; set; }
        public IPen AxisPen { get; } = new IPen(0x000000, true);
        public IPen GridPen { get; } = new IPen(0x808080, true);
        public IPen MinorGrid { get; } = new IPen(0xC0C0C0, false);
        public IPen Ticks { get; } = new IPen(0x000000, true);
        public IPen MinorTicks { get; } = new IPen(0x000000, true);
        public IAxisLabels Labels { get; }
        public IAxisTitle Title { get; } = new IAxisTitle();

        public void SetMinMax(double min, double max)
        {
            Automatic = AutomaticMinimum = AutomaticMaximum = false;
            minimum = min;
            maximum = max;
            chart.Changed();
        }

        /// <summary>Pixel position (client coordinates) of an axis value.</summary>
        public int CalcPosValue(double value) => chart.CalcPos(this, value);

    }

    public class IAxes
    {
        internal IAxes(AxTChart chart)
        {
            Left = new IAxis(chart, "Left", false);
            Bottom = new IAxis(chart, "Bottom", true);
        }

        public IAxis Left { get; }
        public IAxis Bottom { get; }
        public bool Visible { get; set; } = true;
        public bool DrawAxesBeforeSeries { get; set; } = true;
    }

    public class IAspect
    {
        public bool View3D { get; set; } = true;
        public int Chart3DPercent { get; set; } = 15;
    }

    public class IGradient
    {
        public bool Visible { get; set; }
    }

    public class IWall
    {
        public uint Color { get; set; } = 0xFFFFFF;
        public int Size { get; set; }
        public bool Transparent { get; set; }
        public bool Visible { get; set; } = true;
        public IGradient Gradient { get; } = new IGradient();
    }

    public class IWalls
    {
        public IWall Back { get; } = new IWall();
        public bool Visible { get; set; } = true;
    }

    /// <summary>Margins are in percent of the control's width or height.</summary>
    public class IPanel
    {
        public int MarginTop { get; set; } = 3;
        public int MarginBottom { get; set; } = 3;
        public int MarginLeft { get; set; } = 3;
        public int MarginRight { get; set; } = 3;
        public uint Color { get; set; } = 0xF0F0F0;
    }

    /// <summary>Dragging with MouseButton moves the axes named by Enable and raises OnScroll.</summary>
    public class IScroll
    {
        public EChartScroll Enable { get; set; } = EChartScroll.pmBoth;
        public EMouseButton MouseButton { get; set; } = EMouseButton.mbRight;
    }

    public class IZoom
    {
        public bool Enable { get; set; } = true;
    }

    /// <summary>MouseWheelScroll: the wheel moves the left axis by a tenth of its range a notch.</summary>
    public class IEnvironment
    {
        public bool MouseWheelScroll { get; set; } = true;
    }

    public class INativeExport
    {
        private readonly AxTChart chart;

        internal INativeExport(AxTChart chart) => this.chart = chart;

        public void SaveToFile(string fileName, bool includeData) => chart.SaveNative(fileName, includeData);
    }

    public class IExport
    {
        internal IExport(AxTChart chart) => asNative = new INativeExport(chart);

        public INativeExport asNative { get; }
    }

    public class IImport
    {
        private readonly AxTChart chart;

        internal IImport(AxTChart chart) => this.chart = chart;

        public void LoadFromFile(string fileName) => chart.LoadNative(fileName);
    }
}
