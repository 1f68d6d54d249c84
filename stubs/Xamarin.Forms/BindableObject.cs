// Stand-in for Xamarin.Forms: BindableObject and BindableProperty (value store, change notification, bindings).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneWayToSource,
        OneTime
    }

    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public sealed class BindableProperty
    {
        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isAttached)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            if (returnType == null) throw new ArgumentNullException(nameof(returnType));
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsAttached = isAttached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly => false;
        internal bool IsAttached { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true);

        internal object GetDefaultValue(BindableObject bindable)
            => DefaultValueCreator != null ? DefaultValueCreator(bindable) : DefaultValue;

        public override string ToString() => (DeclaringType?.Name ?? "") + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
                propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        // Bindings in the order they were set, so that a new BindingContext applies them in document order.
        readonly List<KeyValuePair<BindableProperty, BindingExpression>> _bindings = new List<KeyValuePair<BindableProperty, BindingExpression>>();
        internal readonly HashSet<BindableProperty> StyleValues = new HashSet<BindableProperty>();
        bool _bindingContextInherited = true;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        protected virtual void OnBindingContextChanged()
            => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            lock (_values)
            {
                if (_values.TryGetValue(property, out var v)) return v;
                if (property.DefaultValueCreator == null) return property.DefaultValue;
            }
            var created = property.DefaultValueCreator(this);
            lock (_values)
            {
                if (_values.TryGetValue(property, out var v)) return v;
                _values[property] = created;
            }
            return created;
        }

        public bool IsSet(BindableProperty property)
        {
            lock (_values) return _values.ContainsKey(property);
        }

        /// <summary>Sets a value from code: a OneWay binding on the property is removed, a TwoWay binding writes the value back.</summary>
        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (ReferenceEquals(property, BindingContextProperty))
                _bindingContextInherited = false;
            StyleValues.Remove(property);
            var binding = FindBinding(property);
            if (binding != null && binding.RealizedMode == BindingMode.OneWay || binding != null && binding.RealizedMode == BindingMode.OneTime)
            {
                RemoveBinding(property);
                binding = null;
            }
            SetValueCore(property, value, binding);
        }

        public void ClearValue(BindableProperty property)
        {
            object old;
            lock (_values)
            {
                if (!_values.TryGetValue(property, out old)) return;
                _values.Remove(property);
            }
            var now = GetValue(property);
            if (!Equals(old, now)) RaiseChanged(property, old, now);
        }

        internal void SetValueFromStyle(BindableProperty property, object value)
        {
            if (IsSet(property) && !StyleValues.Contains(property)) return;
            StyleValues.Add(property);
            SetValueCore(property, value, FindBinding(property));
        }

        internal void SetValueFromBinding(BindableProperty property, object value)
            => SetValueCore(property, value, null);

        void SetValueCore(BindableProperty property, object value, BindingExpression writeBack)
        {
            if (!ValueConversion.TryConvert(value, property.ReturnType, out var converted))
                throw new ArgumentException($"Value of type {value?.GetType().Name ?? "null"} cannot be converted to {property.ReturnType.Name} for {property.PropertyName}");
            value = converted;
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException("Value was an invalid value for " + property.PropertyName, nameof(value));
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);

            object old;
            lock (_values)
            {
                old = _values.TryGetValue(property, out var o) ? o : property.GetDefaultValue(this);
                bool same = ReferenceEquals(property, BindingContextProperty) ? ReferenceEquals(old, value) : Equals(old, value);
                if (same)
                {
                    _values[property] = value;
                    return;
                }
            }
            property.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            lock (_values) _values[property] = value;
            writeBack?.ApplyToSource(value);
            RaiseChanged(property, old, value);
        }

        void RaiseChanged(BindableProperty property, object old, object value)
        {
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var expression = new BindingExpression(binding, this, targetProperty);
            lock (_bindings) _bindings.Add(new KeyValuePair<BindableProperty, BindingExpression>(targetProperty, expression));
            expression.Apply(BindingContext);
        }

        public void RemoveBinding(BindableProperty property)
        {
            BindingExpression found = null;
            lock (_bindings)
            {
                var i = _bindings.FindIndex(p => p.Key == property);
                if (i >= 0) { found = _bindings[i].Value; _bindings.RemoveAt(i); }
            }
            found?.Unapply();
        }

        internal BindingExpression FindBinding(BindableProperty property)
        {
            lock (_bindings)
                foreach (var p in _bindings)
                    if (p.Key == property) return p.Value;
            return null;
        }

        /// <summary>The binding set on a property, if any.</summary>
        public BindingBase GetBinding(BindableProperty property) => FindBinding(property)?.Binding;

        void BindingContextChangedCore()
        {
            KeyValuePair<BindableProperty, BindingExpression>[] bindings;
            lock (_bindings) bindings = _bindings.ToArray();
            var context = BindingContext;
            foreach (var b in bindings)
                if (!ReferenceEquals(b.Key, BindingContextProperty))
                    b.Value.Apply(context);
            OnBindingContextChanged();
        }

        /// <summary>Gives the object the context of its parent unless its own context was set on it.</summary>
        internal static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null || !bindable._bindingContextInherited) return;
            if (bindable.FindBinding(BindingContextProperty) != null) return;
            bindable.SetValueCore(BindingContextProperty, value, null);
        }

        protected void ApplyBindings()
        {
            BindingContextChangedCore();
        }

        protected void UnapplyBindings()
        {
            KeyValuePair<BindableProperty, BindingExpression>[] bindings;
            lock (_bindings) bindings = _bindings.ToArray();
            foreach (var b in bindings) b.Value.Unapply();
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
    }
}
