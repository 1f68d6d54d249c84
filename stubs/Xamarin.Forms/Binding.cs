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
        /// <summary>
        /// Only Convert here: unlike Xamarin.Forms, this stub's interface has no ConvertBack, so
        /// ApplyToSource writes the target's value back to the source without passing it through
        /// the converter.
        /// </summary>
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        /// <summary>
        /// No argument check here: Xamarin.Forms throws for a null or blank path, while this stub
        /// keeps it, and SplitPath then treats it as the source itself.
        /// </summary>
        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }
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

        public BindingMode RealizedMode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

        static string[] SplitPath(string path)
        {
            path = (path ?? "").Trim();
            if (path.Length == 0 || path == ".") return Array.Empty<string>();
            // Splits on dots only: indexer steps such as [0], which Xamarin.Forms paths allow, are
            // not parsed here, and TryGetMember also refuses indexed properties.
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
            return parts;
        }

        public void Apply(object context)
        {
            _detached = false;
            _context = context;
            var found = Subscribe(out var value);
            object result;
            if (found)
                result = ToTarget(value);
            else
                result = _property.DefaultValue;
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
        bool Subscribe(out object value)
        {
            ClearSubscriptions();
            object current = Source;
            value = null;
            if (_parts.Length == 0)
            {
                value = current;
                return true; // "." or no path: the source itself, even null
            }
            for (int i = 0; i < _parts.Length; i++)
            {
                if (current == null) return false;
                if (current is INotifyPropertyChanged inpc)
                {
                    var name = _parts[i];
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) OnSourceChanged();
                    };
                    inpc.PropertyChanged += handler;
                    lock (_subscriptions) _subscriptions.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(inpc, handler));
                }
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
                value = _binding.Converter.Convert(value, _property.ReturnType, null, CultureInfo.CurrentUICulture);
            if (!string.IsNullOrEmpty(_binding.StringFormat))
                value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
            return value;
        }

        /// <summary>A change of the target goes back to the source when the mode is TwoWay.</summary>
        public void ApplyToSource(object value)
        {
            if (_applying || _detached) return;
            // Only TwoWay writes back in this stub; Xamarin.Forms also writes to the source for
            // OneWayToSource.
            if (RealizedMode != BindingMode.TwoWay) return;
            if (_parts.Length == 0) return;
            object current = Source;
            for (int i = 0; i < _parts.Length - 1; i++)
            {
                if (current == null || !TryGetMember(current, _parts[i], out current)) return;
            }
            if (current == null) return;
            var prop = FindProperty(current.GetType(), _parts[_parts.Length - 1]);
            if (prop == null || !prop.CanWrite || prop.GetSetMethod() == null) return;
            if (!ValueConversion.TryConvert(value, prop.PropertyType, out var converted)) return;
            _applying = true;
            try { prop.SetValue(current, converted); }
            finally { _applying = false; }
        }

        internal static bool TryGetMember(object obj, string name, out object value)
        {
            value = null;
            if (obj == null) return false;
            var prop = FindProperty(obj.GetType(), name);
            if (prop == null || prop.GetGetMethod() == null || prop.GetIndexParameters().Length > 0) return false;
            value = prop.GetValue(obj);
            return true;
        }

        /// <summary>The public instance property of that name, the most derived one first (hidden properties are not ambiguous).</summary>
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        /// <summary>Evaluates a binding once against an object (used for display members, e.g. Picker.ItemDisplayBinding).</summary>
        internal static object Evaluate(BindingBase bindingBase, object source)
        {
            if (!(bindingBase is Binding binding)) return source;
            object current = source;
            foreach (var part in SplitPath(binding.Path))
                if (!TryGetMember(current, part, out current)) { current = null; break; }
            return current;
        }
    }
}
