// Stand-in for Xamarin.Forms: the value conversions of bindings and XAML (type converters, implicit operators, numbers).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>Converts a value (text from XAML or a bound value) to the type of a property.</summary>
    internal static class ValueConversion
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static object Convert(object value, Type target)
        {
            if (TryConvert(value, target, out var result)) return result;
            throw new InvalidCastException($"Cannot convert \"{value}\" ({value?.GetType().Name ?? "null"}) to {target.Name}");
        }

        public static bool TryConvert(object value, Type target, out object result)
        {
            result = value;
            if (target == null || target == typeof(object)) return true;
            if (value == null)
            {
                result = target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
                return true;
            }
            if (target.IsInstanceOfType(value)) return true;
            var underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null)
                return TryConvert(value, underlying, out result);
            try
            {
                if (value is string text && TryFromString(text, target, out result)) return true;
                if (target == typeof(string))
                {
                    result = value is IFormattable f ? f.ToString(null, Inv) : value.ToString();
                    return true;
                }
                if (IsNumeric(target) && IsNumeric(value.GetType()))
                {
                    result = System.Convert.ChangeType(value, target, Inv);
                    return true;
                }
                var op = FindImplicit(value.GetType(), target);
                if (op != null)
                {
                    result = op.Invoke(null, new[] { value });
                    return true;
                }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
            }
            result = value;
            return false;
        }

        static bool IsNumeric(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return !t.IsEnum;
                default:
                    return false;
            }
        }

        static readonly ConcurrentDictionary<(Type, Type), MethodInfo> Implicits = new ConcurrentDictionary<(Type, Type), MethodInfo>();

        static MethodInfo FindImplicit(Type from, Type to)
        {
            return Implicits.GetOrAdd((from, to), key =>
            {
                foreach (var m in key.Item2.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != "op_Implicit") continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(key.Item1) && key.Item2.IsAssignableFrom(m.ReturnType))
                        return m;
                }
                return null;
            });
        }

        /// <summary>Text to a value, as the XAML type converters do.</summary>
        static bool TryFromString(string text, Type target, out object result)
        {
            result = null;
            var s = text.Trim();
            if (target.IsEnum)
            {
                result = Enum.Parse(target, s, true);
                return true;
            }
            if (target == typeof(bool)) { result = bool.Parse(s); return true; }
            // Any double target takes a NamedSize name here, such as "Micro". Xamarin.Forms reads
            // these names only for properties marked with its font-size converter, such as
            // FontSize.
            if (target == typeof(double) && Enum.TryParse<NamedSize>(s, true, out var named) && !double.TryParse(s, NumberStyles.Float, Inv, out _))
            {
                result = Device.GetNamedSize(named);
                return true;
            }
            if (IsNumeric(target))
            {
                result = System.Convert.ChangeType(s, target, Inv);
                return true;
            }
            // A public static field or property of the type with that name (Color.White, LayoutOptions.Center, Keyboard.Email, GridLength.Auto, ...)
            if (!target.IsPrimitive && s.Length > 0 && char.IsLetter(s[0]))
            {
                var member = StaticNamed(target, s);
                if (member != null) { result = member; return true; }
            }
            if (target == typeof(Color)) { result = Color.Parse(s); return true; }
            if (target == typeof(Thickness)) { result = Thickness.Parse(s); return true; }
            if (target == typeof(GridLength)) { result = GridLength.Parse(s); return true; }
            if (target == typeof(Rectangle)) { result = Rectangle.Parse(s); return true; }
            return false;
        }

        static object StaticNamed(Type target, string name)
        {
            for (var t = target; t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly);
                if (f != null && target.IsAssignableFrom(f.FieldType)) return f.GetValue(null);
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly);
                if (p != null && target.IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0) return p.GetValue(null);
            }
            return null;
        }

        internal static double[] ParseNumbers(string s)
            => s.Split(new[] { ',' }, StringSplitOptions.None).Select(p => double.Parse(p.Trim(), NumberStyles.Float, Inv)).ToArray();
    }
}
