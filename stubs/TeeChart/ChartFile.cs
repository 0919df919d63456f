// Stand-in for the native chart file of an outside charting ActiveX control. The format is this
// stand-in's own plain text: one record a line, fields separated by tabs (with \t, \n, \r and \\
// escaped), numbers in invariant culture, lists of numbers separated by spaces:
//   Header|SubHeader|Footer|SubFooter  visible(0/1)  line...
//   Axis  Left|Bottom  minimum  maximum  increment  automatic(0/1)
//   AxisLabel  Left|Bottom  value  text
//   Series  type  name  title  active(0/1)  colour  marksVisible(0/1)     (the lines below belong to it)
//   Shape  style  X0  Y0  X1  Y1  transparent(0/1)  fontColour  line...
//   X|Y|X1|Y1|Null|PointColor  values     Label  text...     GridX|GridY|GridZ  values
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TeeChart;

namespace AxTeeChart
{
    public partial class AxTChart
    {
        private static string N(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        private static string B(bool value) => value ? "1" : "0";

        private static string Escape(string text) => (text ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char c = text[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    sb.Append(text[i]);
            }
            return sb.ToString();
        }

        private static void Write(TextWriter writer, IEnumerable<string> fields) => writer.WriteLine(string.Join("\t", fields.Select(Escape)));

        private static string Numbers(IEnumerable<double> values) => string.Join(" ", values.Select(N));

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Only the four titles' visibility and text, the Left and Bottom axes' ranges and custom
        /// labels, and the series with their points are written. Fonts, pens, alignment, axis
        /// titles, panel, walls and the other chart settings are not kept, whereas TeeChart's own
        /// native file stores the whole chart's formatting.
        /// </summary>
        internal void SaveNative(string fileName, bool includeData)
        {
            lock (Sync)
            using (StreamWriter w = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                foreach (KeyValuePair<string, ITitles> t in Titles())
                {
                    Write(w, new[] { t.Key, B(t.Value.Visible) }.Concat(t.Value.Text.Lines));
                }
                foreach (IAxis a in new[] { Axis.Left, Axis.Bottom })
                {
                    Write(w, new[] { "Axis", a.Name, N(a.Minimum), N(a.Maximum), N(a.Increment), B(a.Automatic) });
                    a.Labels.Items.ForEach(l => Write(w, new[] { "AxisLabel", a.Name, N(l.Value), l.Text }));
                }
                foreach (ISeries s in seriesList)
                {
                    Write(w, new[] { "Series", s.SeriesType.ToString(), s.Name, s.Title, B(s.Active), s.Color.ToString(CultureInfo.InvariantCulture), B(s.Marks.Visible) });
                    IShapeSeries sh = s.asShape;
                    if (s.SeriesType == ESeriesClass.scShape)
                    {
                        Write(w, new[] { "Shape", sh.Style.ToString(), N(sh.X0), N(sh.Y0), N(sh.X1), N(sh.Y1), B(sh.Transparent), sh.Font.Color.ToString(CultureInfo.InvariantCulture) }.Concat(sh.Text.Lines));
                    }
                    if (!includeData)
                        continue;
                    if (s.SeriesType == ESeriesClass.scColorGrid)
                    {
                        Write(w, new[] { "GridX", Numbers(s.asColorGrid.X) });
                        Write(w, new[] { "GridY", Numbers(s.asColorGrid.Y) });
                        Write(w, new[] { "GridZ", Numbers(s.asColorGrid.Z) });
                    }
                    if (s.Points.Count == 0)
                        continue;
                    Write(w, new[] { "X", Numbers(s.Points.Select(p => p.X)) });
                    Write(w, new[] { "Y", Numbers(s.Points.Select(p => p.Y)) });
                    if (s.SeriesType == ESeriesClass.scArrow)
                    {
                        Write(w, new[] { "X1", Numbers(s.Points.Select(p => p.X1)) });
                        Write(w, new[] { "Y1", Numbers(s.Points.Select(p => p.Y1)) });
                    }
                    if (s.Points.Exists(p => p.Null))
                    {
                        Write(w, new[] { "Null", Numbers(s.Points.Select(p => p.Null ? 1d : 0d)) });
                    }
                    if (s.Points.Exists(p => !string.IsNullOrEmpty(p.Label)))
                    {
                        Write(w, new[] { "Label" }.Concat(s.Points.Select(p => p.Label)));
                    }
                    if (s.Points.Exists(p => p.Color != ISeries.DefaultColor))
                    {
                        Write(w, new[] { "PointColor", Numbers(s.Points.Select(p => (double)p.Color)) });
                    }
                }
            }
        }

        private IEnumerable<KeyValuePair<string, ITitles>> Titles()
        {
            yield return new KeyValuePair<string, ITitles>("Header", Header);
            yield return new KeyValuePair<string, ITitles>("SubHeader", SubHeader);
            yield return new KeyValuePair<string, ITitles>("Footer", Footer);
            yield return new KeyValuePair<string, ITitles>("SubFooter", SubFooter);
        }

        /// <summary>Replaces the titles, axis ranges and custom labels and all series with those in the file.</summary>
        internal void LoadNative(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName, Encoding.UTF8);
            lock (Sync)
            {
                seriesList.Clear();
                Axis.Left.Labels.Items.Clear();
                Axis.Bottom.Labels.Items.Clear();
                ISeries s = null;
                foreach (string line in lines)
                {
                    string[] f = line.Split('\t').Select(Unescape).ToArray();
                    ITitles title = Titles().FirstOrDefault(t => t.Key == f[0]).Value;
                    IAxis axis = f.Length > 1 && f[1] == "Bottom" ? Axis.Bottom : Axis.Left;
                    if (title != null)
                    {
                        title.Visible = f[1] == "1";
                        title.Text.Lines.Clear();
                        title.Text.Lines.AddRange(f.Skip(2));
                    }
                    else if (f[0] == "Axis")
                    {
                        axis.SetMinMax(double.Parse(f[2], CultureInfo.InvariantCulture), double.Parse(f[3], CultureInfo.InvariantCulture));
                        axis.Increment = double.Parse(f[4], CultureInfo.InvariantCulture);
                        axis.Automatic = f[5] == "1";
                    }
                    else if (f[0] == "AxisLabel")
                        axis.Labels.Add(double.Parse(f[2], CultureInfo.InvariantCulture), f[3]);
                    else if (f[0] == "Series")
                    {
                        s = new ISeries(this, (ESeriesClass)Enum.Parse(typeof(ESeriesClass), f[1]), uint.Parse(f[5], CultureInfo.InvariantCulture));
                        s.Name = f[2];
                        s.Title = f[3];
                        s.Active = f[4] == "1";
                        s.Marks.Visible = f[6] == "1";
                        seriesList.Add(s);
                    }
                    else if (f[0] == "Shape")
                    {
                        IShapeSeries sh = s.asShape;
                        sh.Style = (EShapeStyle)Enum.Parse(typeof(EShapeStyle), f[1]);
                        double[] v = f.Skip(2).Take(4).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                        sh.X0 = v[0];
                        sh.Y0 = v[1];
                        sh.X1 = v[2];
                        sh.Y1 = v[3];
                        sh.Transparent = f[6] == "1";
                        sh.Font.Color = uint.Parse(f[7], CultureInfo.InvariantCulture);
                        sh.Text.Lines.AddRange(f.Skip(8));
                    }
                    else if (f[0] == "GridX" || f[0] == "GridY" || f[0] == "GridZ")
                    {
                        double[] v = Numbers(f[1]);
                        if (f[0] == "GridX") s.asColorGrid.X = v;
                        else if (f[0] == "GridY") s.asColorGrid.Y = v;
                        else s.asColorGrid.Z = v;
                    }
                    else if (f[0] == "X")
                    {
                        foreach (double x in Numbers(f[1]))
                        {
                            s.Points.Add(new ChartPoint { X = x, X1 = x, Label = string.Empty, Color = ISeries.DefaultColor });
                        }
                    }
                    else if (s != null && f[0].Length > 0)
                        SetPointField(s, f);
                }
            }
            Changed();
        }

        private static void SetPointField(ISeries s, string[] f)
        {
            double[] v = f[0] == "Label" ? null : Numbers(f[1]);
            for (int i = 0; i < s.Points.Count; i++)
            {
                ChartPoint p = s.Points[i];
                switch (f[0])
                {
                    case "Y": p.Y = p.Y1 = v[i]; break;
                    case "X1": p.X1 = v[i]; break;
                    case "Y1": p.Y1 = v[i]; break;
                    case "Null": p.Null = v[i] != 0; break;
                    case "PointColor": p.Color = (uint)v[i]; break;
                    case "Label": p.Label = f[i + 1]; break;
                }
                s.Points[i] = p;
            }
        }
    }
}
