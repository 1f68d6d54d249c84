// Stand-in for Microcharts: chart objects that hold their entries and settings; nothing is drawn.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    /// <summary>
    /// Chart types here only hold entries and settings and draw nothing, unlike Microcharts, and
    /// LineMode and PointMode offer one value each.
    /// </summary>
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public enum LineMode
    {
        Straight
    }

    public enum PointMode
    {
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
        public SKColor Color { get; set; }
        public SKColor TextColor { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; }
        public float LabelTextSize { get; set; }
        public SKColor LabelColor { get; set; }
        public bool IsAnimated { get; set; }
    }

    public class PointChart : Chart
    {
        public float PointSize { get; set; }
        public PointMode PointMode { get; set; }
        public Orientation LabelOrientation { get; set; }
        public Orientation ValueLabelOrientation { get; set; }
    }

    public class BarChart : PointChart
    {
    }

    public class LineChart : PointChart
    {
        public float LineSize { get; set; }
        public LineMode LineMode { get; set; }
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
