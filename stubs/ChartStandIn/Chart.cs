// Stand-in for the WinForms chart library (System.Windows.Forms.DataVisualization), not part of the product:
// Mono's copy is an unfinished stub and Microsoft's can't be had here.
// Chart.cs: the chart control, and its picture as SaveImage writes it: each chart area one under the other, with its
// axes (grid, labels, titles) and its series' points as columns or lines; a legend of the named series at the right.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        /// <summary>
        /// Series without their own colour take these five colours in turn by their index in
        /// Series; the real chart's default palette is BrightPastel, so the colours of a saved
        /// picture differ from it.
        /// </summary>
        private static readonly Color[] Palette = { Color.SteelBlue, Color.DarkOrange, Color.SeaGreen, Color.Firebrick, Color.SlateGray };

        public Chart()
        {
            base.Size = new Size(300, 300);
        }

        public ChartAreaCollection ChartAreas { get; } = new ChartAreaCollection();
        public SeriesCollection Series { get; } = new SeriesCollection();
        public LegendCollection Legends { get; } = new LegendCollection();

        public new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        // the stand-in lays the chart out only when it saves it: there is nothing to hold back while it is set up
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        // the stand-in has no data source: a series' points are those that were bound or added to it
        public void DataBind()
        {
        }

        public void SaveImage(string imageFileName, ImageFormat format)
        {
            using (var picture = new Bitmap(Size.Width, Size.Height))
            {
                using (Graphics g = Graphics.FromImage(picture))
                    Draw(g, new Rectangle(Point.Empty, Size));
                picture.Save(imageFileName, format);
            }
        }

        private Color ColorOf(Series s)
        {
            return s.Color.IsEmpty ? Palette[Series.IndexOf(s) % Palette.Length] : s.Color;
        }

        private void Draw(Graphics g, Rectangle bounds)
        {
            g.Clear(Color.White);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle room = Rectangle.Inflate(bounds, -5, -5);
            using (var font = new Font(FontFamily.GenericSansSerif, 8f))
            {
                List<Series> named = Series.Where(s => Legends.Any(l => l.Name == s.Legend)).ToList();
                if (named.Count > 0)
                {
                    float line = font.GetHeight(g) + 4;
                    float width = named.Max(s => g.MeasureString(s.Name, font).Width) + 26;
                    var box = new RectangleF(room.Right - width, room.Top + 10, width, named.Count * line + 6);
                    g.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
                    for (int i = 0; i < named.Count; i++)
                    {
                        float y = box.Y + 3 + i * line;
                        using (var brush = new SolidBrush(ColorOf(named[i])))
                            g.FillRectangle(brush, box.X + 4, y + line / 2 - 5, 14, 8);
                        g.DrawString(named[i].Name, font, Brushes.Black, box.X + 22, y);
                    }
                    room.Width -= (int)width + 5;
                }
                for (int i = 0; i < ChartAreas.Count; i++)
                {
                    int height = room.Height / ChartAreas.Count;
                    ChartArea area = ChartAreas[i];
                    List<Series> own = Series.Where(s => s.ChartArea == area.Name || (s.ChartArea == "" && i == 0)).ToList();
                    DrawArea(g, font, area, own, new Rectangle(room.X, room.Y + i * height, room.Width, height));
                }
            }
        }

        private void DrawArea(Graphics g, Font font, ChartArea area, List<Series> own, Rectangle rect)
        {
            Axis ax = area.AxisX, ay = area.AxisY;
            List<double> xs = own.SelectMany(s => s.Points.X).ToList(), ys = own.SelectMany(s => s.Points.Y).ToList();
            List<Series> columns = own.Where(s => s.ChartType == SeriesChartType.Column).ToList();

            // the values that the area shows: the points (a column's whole width), the custom labels, zero
            List<double> distinct = xs.Distinct().OrderBy(v => v).ToList();
            double spacing = 1;
            for (int i = 1; i < distinct.Count; i++)
                spacing = i == 1 ? distinct[1] - distinct[0] : Math.Min(spacing, distinct[i] - distinct[i - 1]);
            double pad = columns.Count > 0 ? spacing / 2 : 0;
            List<double> xEnds = xs.Select(v => v - pad).Concat(xs.Select(v => v + pad))
                .Concat(ax.CustomLabels.SelectMany(c => new[] { c.From, c.To })).ToList();
            double xMin = xEnds.Count > 0 ? xEnds.Min() : 0, xMax = xEnds.Count > 0 ? xEnds.Max() : 1;
            if (xMax <= xMin) { xMin -= 0.5; xMax += 0.5; }
            double yMin = Math.Min(0, ys.Count > 0 ? ys.Min() : 0), yMax = Math.Max(0, ys.Count > 0 ? ys.Max() : 0);
            if (yMax <= yMin) yMax = yMin + 1;
            double yStep = ay.Interval > 0 ? ay.Interval : Nice((yMax - yMin) / 5);
            yMin = Math.Floor(yMin / yStep) * yStep;
            yMax = Math.Ceiling(yMax / yStep) * yStep;
            double xStep = ax.Interval > 0 ? ax.Interval : Nice((xMax - xMin) / 5);

            List<double> xTicks = Ticks(xMin, xMax, xStep), yTicks = Ticks(yMin, yMax, yStep);
            List<KeyValuePair<double, string>> xLabels = ax.CustomLabels.Count > 0
                ? ax.CustomLabels.Select(c => new KeyValuePair<double, string>((c.From + c.To) / 2, c.Text)).ToList()
                : xTicks.Select(v => new KeyValuePair<double, string>(v, Label(v))).ToList();

            // room for the labels and titles of the axes
            float textHeight = font.GetHeight(g);
            double angle = ax.LabelStyle.Angle * Math.PI / 180;
            float xBand = xLabels.Count == 0 ? 0 : xLabels.Max(l => (float)(Math.Abs(g.MeasureString(l.Value, font).Width * Math.Sin(angle))
                + Math.Abs(textHeight * Math.Cos(angle))));
            float yBand = yTicks.Max(v => g.MeasureString(Label(v), font).Width);
            float xTitle = string.IsNullOrEmpty(ax.Title) ? 0 : textHeight + 4, yTitle = string.IsNullOrEmpty(ay.Title) ? 0 : textHeight + 4;
            var plot = new RectangleF(rect.X + yTitle + yBand + 6, rect.Y + 10, 0, 0);
            plot.Width = Math.Max(10, rect.Right - 10 - plot.X);
            plot.Height = Math.Max(10, rect.Bottom - xTitle - xBand - 6 - plot.Y);
            Func<double, float> px = v => plot.Left + (float)((v - xMin) / (xMax - xMin) * plot.Width);
            Func<double, float> py = v => plot.Bottom - (float)((v - yMin) / (yMax - yMin) * plot.Height);

            if (ax.MajorGrid.Enabled)
                foreach (double v in xTicks) g.DrawLine(Pens.LightGray, px(v), plot.Top, px(v), plot.Bottom);
            if (ay.MajorGrid.Enabled)
                foreach (double v in yTicks) g.DrawLine(Pens.LightGray, plot.Left, py(v), plot.Right, py(v));

            // the series: columns side by side around their x, lines through the points
            float columnWidth = (float)(spacing / (xMax - xMin) * plot.Width * 0.8) / Math.Max(1, columns.Count);
            foreach (Series s in own)
            {
                List<double> x = s.Points.X, y = s.Points.Y;
                Color color = ColorOf(s);
                if (s.ChartType == SeriesChartType.Column)
                    using (var brush = new SolidBrush(color))
                        for (int i = 0; i < x.Count; i++)
                        {
                            float left = px(x[i]) - columnWidth * columns.Count / 2 + columnWidth * columns.IndexOf(s);
                            float top = py(Math.Max(y[i], 0)), bottom = py(Math.Min(y[i], 0));
                            g.FillRectangle(brush, left, top, columnWidth, Math.Max(1, bottom - top));
                        }
                else if (x.Count > 1)
                    using (var pen = new Pen(color, s.BorderWidth))
                        g.DrawLines(pen, x.Select((v, i) => new PointF(px(v), py(y[i]))).ToArray());
                if (s.MarkerStyle == MarkerStyle.Square)
                    using (var brush = new SolidBrush(s.MarkerColor.IsEmpty ? color : s.MarkerColor))
                        for (int i = 0; i < x.Count; i++)
                            g.FillRectangle(brush, px(x[i]) - s.MarkerSize / 2f, py(y[i]) - s.MarkerSize / 2f, s.MarkerSize, s.MarkerSize);
                if (s.IsValueShownAsLabel)
                    for (int i = 0; i < x.Count; i++)
                    {
                        SizeF size = g.MeasureString(Label(y[i]), s.Font);
                        g.DrawString(Label(y[i]), s.Font, Brushes.Black, px(x[i]) - size.Width / 2, py(y[i]) - size.Height - 2);
                    }
            }

            g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
            g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            foreach (double v in yTicks)
            {
                SizeF size = g.MeasureString(Label(v), font);
                g.DrawString(Label(v), font, Brushes.Black, plot.Left - 3 - size.Width, py(v) - size.Height / 2);
            }
            foreach (KeyValuePair<double, string> label in xLabels)
            {
                SizeF size = g.MeasureString(label.Value, font);
                GraphicsState state = g.Save();
                g.TranslateTransform(px(label.Key), plot.Bottom + 3);
                if (ax.LabelStyle.Angle == 0)
                    g.DrawString(label.Value, font, Brushes.Black, -size.Width / 2, 0);
                else
                {
                    // turned about the label's end at the axis: it reads down from there
                    g.RotateTransform(ax.LabelStyle.Angle);
                    g.DrawString(label.Value, font, Brushes.Black, ax.LabelStyle.Angle < 0 ? -size.Width : 0, -size.Height / 2);
                }
                g.Restore(state);
            }
            if (xTitle > 0)
                using (var brush = new SolidBrush(ax.TitleForeColor))
                {
                    SizeF size = g.MeasureString(ax.Title, font);
                    g.DrawString(ax.Title, font, brush, plot.Left + (plot.Width - size.Width) / 2, plot.Bottom + 3 + xBand + 2);
                }
            if (yTitle > 0)
                using (var brush = new SolidBrush(ay.TitleForeColor))
                {
                    SizeF size = g.MeasureString(ay.Title, font);
                    GraphicsState state = g.Save();
                    g.TranslateTransform(rect.X, plot.Top + (plot.Height + size.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(ay.Title, font, brush, 0, 0);
                    g.Restore(state);
                }
        }

        // a step of 1, 2 or 5 times a power of ten, near the given one
        private static double Nice(double step)
        {
            if (!(step > 0) || double.IsInfinity(step)) return 1;
            double power = Math.Pow(10, Math.Floor(Math.Log10(step)));
            double m = step / power;
            return (m <= 1 ? 1 : m <= 2 ? 2 : m <= 5 ? 5 : 10) * power;
        }

        // the multiples of step from min to max
        private static List<double> Ticks(double min, double max, double step)
        {
            var ticks = new List<double>();
            double first = Math.Ceiling(min / step - 1e-9) * step;
            for (int i = 0; i < 1000 && first + i * step <= max + step * 1e-9; i++)
                ticks.Add(first + i * step);
            return ticks;
        }

        private static string Label(double v)
        {
            return Math.Round(v, 6).ToString("G6", CultureInfo.CurrentCulture);
        }
    }
}
