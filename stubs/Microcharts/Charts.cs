// Stand-in for Microcharts: chart objects that hold their entries and settings; nothing is drawn.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public enum LineMode
    {
        None,
        Spline,
        Straight
    }

    public enum PointMode
    {
        None,
        Circle,
        Square
    }

    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; } = SKColors.Black;
        public SKColor TextColor { get; set; } = SKColors.Gray;
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; } = new Entry[0];
        public float Margin { get; set; } = 20;
        public float LabelTextSize { get; set; } = 16;
        public SKColor BackgroundColor { get; set; } = SKColors.White;
        public SKColor LabelColor { get; set; } = SKColors.Gray;
        public bool IsAnimated { get; set; } = true;
    }

    public class PointChart : Chart
    {
        public float PointSize { get; set; } = 14;
        public PointMode PointMode { get; set; } = PointMode.Circle;
        public Orientation LabelOrientation { get; set; } = Orientation.Vertical;
        public Orientation ValueLabelOrientation { get; set; } = Orientation.Vertical;
    }

    public class BarChart : PointChart
    {
        public BarChart()
        {
            PointSize = 0;
        }
    }

    public class LineChart : PointChart
    {
        public LineChart()
        {
            PointSize = 10;
        }

        public float LineSize { get; set; } = 3;
        public LineMode LineMode { get; set; } = LineMode.Spline;
    }

    public class DonutChart : Chart
    {
    }

    public class RadialGaugeChart : Chart
    {
    }

    public class RadarChart : Chart
    {
    }
}
