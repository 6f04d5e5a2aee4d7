// Stand-in for the WinForms chart library (System.Windows.Forms.DataVisualization), not part of the product:
// Mono's copy is an unfinished stub and Microsoft's can't be had here.
// Elements.cs: the chart's parts as GaldaZa's Cl_DRAW_GRAF sets them (areas and their axes, series and their points,
// legends, custom labels), the collections that hold them, and the enumerations with the values that the callers pass.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Line = 3,
        Column = 10
    }

    public enum MarkerStyle
    {
        None = 0,
        Square = 1
    }

    public enum LabelMarkStyle
    {
        None = 0
    }

    // a part of the chart that others name: a series names its area and its legend
    public abstract class ChartNamedElement
    {
        public string Name { get; set; } = "";
    }

    public class ChartArea : ChartNamedElement
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class Axis
    {
        public string Title { get; set; } = "";
        public Color TitleForeColor { get; set; } = Color.Black;
        public Grid MajorGrid { get; } = new Grid();
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        // the distance between grid lines and labels; 0: one that fits the values
        public double Interval { get; set; }
        public CustomLabelsCollection CustomLabels { get; } = new CustomLabelsCollection();
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
    }

    public class LabelStyle
    {
        // degrees, -90..90
        public int Angle { get; set; }
    }

    // a label in place of the axis' own ones, written in the middle of the span from..to of the axis' values
    public class CustomLabel
    {
        internal readonly double From, To;
        internal readonly string Text;

        public CustomLabel(double fromPosition, double toPosition, string text, int rowIndex, LabelMarkStyle markStyle)
        {
            From = fromPosition;
            To = toPosition;
            Text = text;
        }
    }

    public class Legend : ChartNamedElement
    {
    }

    // how the points of a series are drawn
    public class DataPointCustomProperties : ChartNamedElement
    {
        public int BorderWidth { get; set; } = 1;
        // Color.Empty: the chart's own colour for the series
        public Color Color { get; set; } = Color.Empty;
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 8f);
        public bool IsValueShownAsLabel { get; set; }
        public Color MarkerColor { get; set; } = Color.Empty;
        public int MarkerSize { get; set; } = 5;
        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;
    }

    public class Series : DataPointCustomProperties
    {
        public string ChartArea { get; set; } = "";
        public string Legend { get; set; } = "";
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    // the points of a series: x, y
    public class DataPointCollection
    {
        internal readonly List<double> X = new List<double>(), Y = new List<double>();

        // the points anew: the i-th x with the i-th y of the first list of y values
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            X.Clear();
            Y.Clear();
            IEnumerator y = yValues[0].GetEnumerator();
            foreach (object x in xValue)
            {
                if (!y.MoveNext())
                    throw new ArgumentException("DataBindXY: fewer y values than x values");
                X.Add(Convert.ToDouble(x));
                Y.Add(Convert.ToDouble(y.Current));
            }
        }

        // a point with no x value stands at its position in the series: 1, 2, ...; returns its index
        public int AddY(double yValue)
        {
            X.Add(X.Count + 1);
            Y.Add(yValue);
            return X.Count - 1;
        }
    }

    public class ChartAreaCollection : Collection<ChartArea>
    {
    }

    public class SeriesCollection : Collection<Series>
    {
    }

    public class LegendCollection : Collection<Legend>
    {
    }

    public class CustomLabelsCollection : Collection<CustomLabel>
    {
    }
}
