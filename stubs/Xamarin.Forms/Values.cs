// Stand-in for Xamarin.Forms: value types and enums (Color, Thickness, GridLength, LayoutOptions, Rectangle, Keyboard, Easing, ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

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

        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }

        Color(bool isDefault) { R = G = B = A = -1; _isDefault = isDefault; }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => _isDefault;

        public static Color Default => new Color(true);

        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);
        public Color WithAlpha(double alpha) => new Color(R, G, B, alpha);

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB, with or without the '#'.</summary>
        public static Color FromHex(string hex)
        {
            if (hex == null) return Default;
            hex = hex.Trim();
            if (hex.StartsWith("#", StringComparison.Ordinal)) hex = hex.Substring(1);
            int H(int i) => int.Parse(hex.Substring(i, 1), NumberStyles.HexNumber);
            int HH(int i) => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
            switch (hex.Length)
            {
                case 3: return FromRgb(H(0) * 17, H(1) * 17, H(2) * 17);
                case 4: return FromRgba(H(1) * 17, H(2) * 17, H(3) * 17, H(0) * 17);
                case 6: return FromRgb(HH(0), HH(2), HH(4));
                case 8: return FromRgba(HH(2), HH(4), HH(6), HH(0));
                default: return Default;
            }
        }

        /// <summary>A colour name (White, Navy, ...) or a hex value, as the XAML colour converter reads it.</summary>
        internal static Color Parse(string text)
        {
            var s = text.Trim();
            if (s.StartsWith("#", StringComparison.Ordinal)) return FromHex(s);
            var f = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null && f.FieldType == typeof(Color)) return (Color)f.GetValue(null);
            if (string.Equals(s, "Default", StringComparison.OrdinalIgnoreCase)) return Default;
            throw new FormatException($"Cannot convert \"{text}\" into Color");
        }

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Yellow = FromRgb(255, 255, 0);
        public static readonly Color Orange = FromRgb(255, 165, 0);
        public static readonly Color Purple = FromRgb(128, 0, 128);
        public static readonly Color Brown = FromRgb(165, 42, 42);
        public static readonly Color Navy = FromRgb(0, 0, 128);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color DarkGray = FromRgb(169, 169, 169);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color Silver = FromRgb(192, 192, 192);
        public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);
        public static readonly Color Gainsboro = FromRgb(220, 220, 220);
        public static readonly Color LightBlue = FromRgb(173, 216, 230);
        public static readonly Color DarkBlue = FromRgb(0, 0, 139);
        public static readonly Color SkyBlue = FromRgb(135, 206, 235);
        public static readonly Color DodgerBlue = FromRgb(30, 144, 255);
        public static readonly Color SteelBlue = FromRgb(70, 130, 180);
        public static readonly Color CornflowerBlue = FromRgb(100, 149, 237);
        public static readonly Color DarkGreen = FromRgb(0, 100, 0);
        public static readonly Color LightGreen = FromRgb(144, 238, 144);
        public static readonly Color Lime = FromRgb(0, 255, 0);
        public static readonly Color DarkRed = FromRgb(139, 0, 0);
        public static readonly Color Maroon = FromRgb(128, 0, 0);
        public static readonly Color Gold = FromRgb(255, 215, 0);
        public static readonly Color DarkGoldenrod = FromRgb(184, 134, 11);
        public static readonly Color Aqua = FromRgb(0, 255, 255);
        public static readonly Color Teal = FromRgb(0, 128, 128);
        public static readonly Color Olive = FromRgb(128, 128, 0);
        public static readonly Color Fuchsia = FromRgb(255, 0, 255);
        public static readonly Color Pink = FromRgb(255, 192, 203);
        public static readonly Color Beige = FromRgb(245, 245, 220);
        public static readonly Color Ivory = FromRgb(255, 255, 240);
        public static readonly Color AliceBlue = FromRgb(240, 248, 255);
        public static readonly Color GhostWhite = FromRgb(248, 248, 255);
        public static readonly Color Accent = FromRgb(51, 153, 255);

        public bool Equals(Color other)
            => _isDefault == other._isDefault && R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A, _isDefault);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public override string ToString()
        {
            if (_isDefault) return "Default";
            int B8(double v) => (int)Math.Round(v * 255);
            foreach (var f in typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.FieldType == typeof(Color) && f.Name != nameof(Accent) && Equals((Color)f.GetValue(null)))
                    return f.Name;
            return A >= 1 ? $"#{B8(R):X2}{B8(G):X2}{B8(B):X2}" : $"#{B8(A):X2}{B8(R):X2}{B8(G):X2}{B8(B):X2}";
        }
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;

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
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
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
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;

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
        public static bool operator ==(GridLength a, GridLength b) => a.Equals(b);
        public static bool operator !=(GridLength a, GridLength b) => !a.Equals(b);
        public override string ToString()
            => IsAuto ? "Auto" : IsStar ? Value.ToString(CultureInfo.InvariantCulture) + "*" : Value.ToString(CultureInfo.InvariantCulture);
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

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }

        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    public struct Rectangle : IEquatable<Rectangle>
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        internal static Rectangle Parse(string s)
        {
            var n = ValueConversion.ParseNumbers(s);
            if (n.Length != 4) throw new FormatException($"Cannot convert \"{s}\" into Rectangle");
            return new Rectangle(n[0], n[1], n[2], n[3]);
        }

        public bool Equals(Rectangle o) => X == o.X && Y == o.Y && Width == o.Width && Height == o.Height;
        public override bool Equals(object obj) => obj is Rectangle r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
        public override string ToString() => $"{X},{Y},{Width},{Height}";
    }

    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }

        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Url { get; } = new Keyboard("Url");

        public override string ToString() => _name;
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public enum TextAlignment { Start, Center, End }

    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }

    public enum StackOrientation { Vertical, Horizontal }

    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }

    public enum Aspect { AspectFit, AspectFill, Fill }

    public enum SeparatorVisibility { Default, None }

    public enum MasterBehavior { Default, SplitOnLandscape, Split, Popover, SplitOnPortrait }

    public enum ToolbarItemOrder { Default, Primary, Secondary }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0,
        XProportional = 1,
        YProportional = 2,
        WidthProportional = 4,
        HeightProportional = 8,
        PositionProportional = 3,
        SizeProportional = 12,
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

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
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

        public static implicit operator Easing(Func<double, double> func) => new Easing(func);
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
