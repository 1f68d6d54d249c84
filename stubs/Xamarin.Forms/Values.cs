// Stand-in for Xamarin.Forms: value types and enums (Color, Thickness, GridLength, LayoutOptions, Rectangle, Keyboard, Easing, ...).
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        readonly bool _isDefault;

        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
            _isDefault = false;
        }

        Color(bool isDefault) { R = G = B = A = -1; _isDefault = isDefault; }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static Color Default => new Color(true);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

        /// <summary>#RRGGBB, with or without the '#'.</summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim();
            if (hex.StartsWith("#", StringComparison.Ordinal)) hex = hex.Substring(1);
            int HH(int i) => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
            // Only the six-digit form is read here, and three, four or eight digits give
            // Color.Default. Xamarin.Forms also reads #RGB, #ARGB and #AARRGGBB.
            switch (hex.Length)
            {
                case 6: return FromRgb(HH(0), HH(2), HH(4));
                default: return Default;
            }
        }

        /// <summary>A hex value, as the XAML colour converter reads it (colour names are the static fields).</summary>
        internal static Color Parse(string text)
        {
            var s = text.Trim();
            // Text without '#' throws FormatException in this stub. Xamarin.Forms's colour
            // converter also reads rgb(), rgba(), hsl() and hsla() text.
            if (s.StartsWith("#", StringComparison.Ordinal)) return FromHex(s);
            throw new FormatException($"Cannot convert \"{text}\" into Color");
        }

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Brown = FromRgb(165, 42, 42);
        public static readonly Color Navy = FromRgb(0, 0, 128);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);

        public bool Equals(Color other)
            => _isDefault == other._isDefault && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, _isDefault);
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);

        internal static Thickness Parse(string s)
        {
            var n = ValueConversion.ParseNumbers(s);
            switch (n.Length)
            {
                case 1: return new Thickness(n[0]);
                case 2: return new Thickness(n[0], n[1]);
                case 4: return new Thickness(n[0], n[1], n[2], n[3]);
                default: throw new FormatException($"Cannot convert \"{s}\" into Thickness");
            }
        }

        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength : IEquatable<GridLength>
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        internal static GridLength Parse(string text)
        {
            var s = text.Trim();
            if (string.Equals(s, "auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (s == "*") return Star;
            if (s.EndsWith("*", StringComparison.Ordinal))
                return new GridLength(double.Parse(s.Substring(0, s.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
    }

    public struct Rectangle : IEquatable<Rectangle>
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }

        internal static Rectangle Parse(string s)
        {
            var n = ValueConversion.ParseNumbers(s);
            if (n.Length != 4) throw new FormatException($"Cannot convert \"{s}\" into Rectangle");
            return new Rectangle(n[0], n[1], n[2], n[3]);
        }

        public bool Equals(Rectangle o) => X == o.X && Y == o.Y && Width == o.Width && Height == o.Height;
        public override bool Equals(object obj) => obj is Rectangle r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
    }

    public class Keyboard
    {
        Keyboard() { }

        public static Keyboard Default { get; } = new Keyboard();
        /// <summary>
        /// Only Default, Email and Numeric exist in this stub, so names such as Text, Chat, Url,
        /// Telephone or Plain, which Xamarin.Forms has, fail to convert from XAML.
        /// </summary>
        public static Keyboard Email { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
    }

    /// <summary>
    /// Small and the text-style sizes of Xamarin.Forms are absent, so Medium and Large have lower
    /// numeric values here than there.
    /// </summary>
    public enum NamedSize { Default, Micro, Medium, Large }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1 }

    public enum TextAlignment { Start, Center, End }

    /// <summary>
    /// NoWrap and the truncation modes of Xamarin.Forms are absent, so WordWrap is 0 here instead
    /// of 1.
    /// </summary>
    public enum LineBreakMode { WordWrap, CharacterWrap }

    public enum StackOrientation { Vertical, Horizontal }

    public enum ScrollOrientation { Vertical, Horizontal }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public enum SeparatorVisibility { Default, None }

    public enum MasterBehavior { Default, Popover }

    public enum ToolbarItemOrder { Default, Primary }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        /// <summary>
        /// Only None and All exist here. The proportional flags of Xamarin.Forms, such as
        /// PositionProportional, are absent.
        /// </summary>
        None = 0,
        All = ~0
    }

    public class Easing
    {
        readonly Func<double, double> _easingFunc;

        public Easing(Func<double, double> easingFunc)
        {
            _easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc));
        }

        public double Ease(double v) => _easingFunc(v);

        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1.0, 3.0) + 1.0);
        public static readonly Easing BounceOut = new Easing(p =>
        {
            if (p < 1 / 2.75f) return 7.5625f * p * p;
            if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + .75f; }
            if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + .9375f; }
            p -= 2.625f / 2.75f;
            return 7.5625f * p * p + .984375f;
        });
        public static readonly Easing BounceIn = new Easing(p => 1.0f - BounceOut.Ease(1 - p));
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
