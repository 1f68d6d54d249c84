// Stand-in for Xamarin.Forms: Binding, BindingBase, IValueConverter and the expression that keeps a target in step with its source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }

        public override string ToString() => "{Binding " + Path + "}";
    }

    /// <summary>One binding applied to one target property: listens to every object on the path and re-applies.</summary>
    internal sealed class BindingExpression
    {
        readonly Binding _binding;
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly string[] _parts;
        readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _subscriptions = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        object _context;
        bool _applying;
        bool _detached;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property)
        {
            _binding = binding as Binding ?? throw new NotSupportedException("Only Binding is supported");
            _target = target;
            _property = property;
            _parts = SplitPath(_binding.Path);
        }

        public BindingBase Binding => _binding;

        public BindingMode RealizedMode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

        static string[] SplitPath(string path)
        {
            path = (path ?? "").Trim();
            if (path.Length == 0 || path == ".") return Array.Empty<string>();
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
            return parts;
        }

        public void Apply(object context)
        {
            _detached = false;
            _context = context;
            var mode = RealizedMode;
            if (mode == BindingMode.OneWayToSource)
            {
                Subscribe(false, out _, out _);
                ApplyToSource(_target.GetValue(_property));
                return;
            }
            var found = Subscribe(mode == BindingMode.OneWay || mode == BindingMode.TwoWay, out var value, out _);
            object result;
            if (found)
                result = ToTarget(value);
            else
                result = _binding.FallbackValue ?? _property.GetDefaultValue(_target);
            if (!ValueConversion.TryConvert(result, _property.ReturnType, out var converted))
                return; // as XF: a value that cannot be converted is not applied
            _applying = true;
            try { _target.SetValueFromBinding(_property, converted); }
            finally { _applying = false; }
        }

        public void Unapply()
        {
            _detached = true;
            ClearSubscriptions();
        }

        object Source => _binding.Source ?? _context;

        /// <summary>Walks the path from the source, listening to each object; gives the value at its end.</summary>
        bool Subscribe(bool listen, out object value, out object last)
        {
            ClearSubscriptions();
            object current = Source;
            last = null;
            value = null;
            if (_parts.Length == 0)
            {
                value = current;
                return true; // "." or no path: the source itself, even null
            }
            for (int i = 0; i < _parts.Length; i++)
            {
                if (current == null) return false;
                if (listen && current is INotifyPropertyChanged inpc)
                {
                    var name = _parts[i];
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) OnSourceChanged();
                    };
                    inpc.PropertyChanged += handler;
                    lock (_subscriptions) _subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(inpc, handler));
                }
                last = current;
                if (!TryGetMember(current, _parts[i], out current)) return false;
            }
            value = current;
            return true;
        }

        void ClearSubscriptions()
        {
            KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>[] subs;
            lock (_subscriptions)
            {
                subs = _subscriptions.ToArray();
                _subscriptions.Clear();
            }
            foreach (var s in subs) s.Key.PropertyChanged -= s.Value;
        }

        void OnSourceChanged()
        {
            if (_detached) return;
            Apply(_context);
        }

        object ToTarget(object value)
        {
            if (_binding.Converter != null)
                value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == null && _binding.TargetNullValue != null)
                value = _binding.TargetNullValue;
            if (!string.IsNullOrEmpty(_binding.StringFormat))
                value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
            return value;
        }

        /// <summary>A change of the target goes back to the source when the mode is TwoWay or OneWayToSource.</summary>
        public void ApplyToSource(object value)
        {
            if (_applying || _detached) return;
            var mode = RealizedMode;
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
            if (_parts.Length == 0) return;
            object current = Source;
            for (int i = 0; i < _parts.Length - 1; i++)
            {
                if (current == null || !TryGetMember(current, _parts[i], out current)) return;
            }
            if (current == null) return;
            var prop = FindProperty(current.GetType(), _parts[_parts.Length - 1]);
            if (prop == null || !prop.CanWrite || prop.GetSetMethod() == null) return;
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, prop.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (!ValueConversion.TryConvert(value, prop.PropertyType, out var converted)) return;
            _applying = true;
            try { prop.SetValue(current, converted); }
            finally { _applying = false; }
        }

        internal static bool TryGetMember(object obj, string name, out object value)
        {
            value = null;
            if (obj == null) return false;
            var bracket = name.IndexOf('[');
            if (bracket >= 0)
            {
                var member = name.Substring(0, bracket);
                var index = name.Substring(bracket + 1).TrimEnd(']').Trim();
                if (member.Length > 0 && !TryGetMember(obj, member, out obj)) return false;
                return TryIndex(obj, index, out value);
            }
            var prop = FindProperty(obj.GetType(), name);
            if (prop == null || prop.GetGetMethod() == null || prop.GetIndexParameters().Length > 0) return false;
            value = prop.GetValue(obj);
            return true;
        }

        static bool TryIndex(object obj, string index, out object value)
        {
            value = null;
            if (obj == null) return false;
            if (obj is System.Collections.IList list && int.TryParse(index, out var i))
            {
                if (i < 0 || i >= list.Count) return false;
                value = list[i];
                return true;
            }
            foreach (var p in obj.GetType().GetProperties())
            {
                var ps = p.GetIndexParameters();
                if (ps.Length != 1) continue;
                if (!ValueConversion.TryConvert(index, ps[0].ParameterType, out var key)) continue;
                try { value = p.GetValue(obj, new[] { key }); return true; }
                catch { return false; }
            }
            return false;
        }

        /// <summary>The public instance property of that name, the most derived one first (hidden properties are not ambiguous).</summary>
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            foreach (var i in type.GetInterfaces())
            {
                var p = i.GetProperty(name);
                if (p != null) return p;
            }
            return null;
        }

        /// <summary>Evaluates a binding once against an object (used for display members, e.g. Picker.ItemDisplayBinding).</summary>
        internal static object Evaluate(BindingBase bindingBase, object source)
        {
            if (!(bindingBase is Binding binding)) return source;
            object current = binding.Source ?? source;
            foreach (var part in SplitPath(binding.Path))
                if (!TryGetMember(current, part, out current)) { current = null; break; }
            if (binding.Converter != null)
                current = binding.Converter.Convert(current, typeof(string), binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (!string.IsNullOrEmpty(binding.StringFormat))
                current = string.Format(CultureInfo.CurrentCulture, binding.StringFormat, current);
            return current;
        }
    }
}
