// Stand-in for Xamarin.Forms: BindableObject and BindableProperty (value store, change notification, bindings).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only three modes exist here; Xamarin.Forms also has OneWayToSource and OneTime.
    /// </summary>
    public enum BindingMode
    {
        Default,
        TwoWay,
        OneWay
    }

    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    public sealed class BindableProperty
    {
        BindableProperty(string propertyName, Type returnType, object defaultValue, BindingMode defaultBindingMode,
            BindingPropertyChangedDelegate propertyChanged, CoerceValueDelegate coerceValue)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            if (returnType == null) throw new ArgumentNullException(nameof(returnType));
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            PropertyName = propertyName;
            ReturnType = returnType;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            PropertyChanged = propertyChanged;
            CoerceValue = coerceValue;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal CoerceValueDelegate CoerceValue { get; }

        /// <summary>
        /// The validateValue, propertyChanging and defaultValueCreator arguments are dropped, so a
        /// validator never rejects a value, no changing callback runs and every object shares
        /// DefaultValue. Xamarin.Forms calls all three.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, defaultValue, defaultBindingMode, propertyChanged, coerceValue);

        /// <summary>
        /// CreateAttached takes only these four arguments, while Xamarin.Forms' overload also
        /// accepts a binding mode and the same optional callbacks as Create.
        /// </summary>
        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue)
            => new BindableProperty(propertyName, returnType, defaultValue, BindingMode.OneWay, null, null);
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty =
            BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
                propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        // Bindings in the order they were set, so that a new BindingContext applies them in document order.
        readonly List<KeyValuePair<BindableProperty, BindingExpression>> _bindings = new List<KeyValuePair<BindableProperty, BindingExpression>>();
        bool _bindingContextInherited = true;

        /// <summary>
        /// There is no PropertyChanging event or OnPropertyChanging, which Xamarin.Forms raises
        /// before a bindable property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnBindingContextChanged() { }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            lock (_values)
            {
                if (_values.TryGetValue(property, out var v)) return v;
                return property.DefaultValue;
            }
        }

        /// <summary>Sets a value from code: a OneWay binding on the property is removed, a TwoWay binding writes the value back.</summary>
        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (ReferenceEquals(property, BindingContextProperty))
                _bindingContextInherited = false;
            var binding = FindBinding(property);
            if (binding != null && binding.RealizedMode == BindingMode.OneWay)
            {
                RemoveBinding(property);
                binding = null;
            }
            SetValueCore(property, value, binding);
        }

        internal void SetValueFromBinding(BindableProperty property, object value)
            => SetValueCore(property, value, null);

        void SetValueCore(BindableProperty property, object value, BindingExpression writeBack)
        {
            if (!ValueConversion.TryConvert(value, property.ReturnType, out var converted))
                throw new ArgumentException($"Value of type {value?.GetType().Name ?? "null"} cannot be converted to {property.ReturnType.Name} for {property.PropertyName}");
            value = converted;
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);

            object old;
            lock (_values)
            {
                old = _values.TryGetValue(property, out var o) ? o : property.DefaultValue;
                bool same = ReferenceEquals(property, BindingContextProperty) ? ReferenceEquals(old, value) : Equals(old, value);
                if (same)
                {
                    _values[property] = value;
                    return;
                }
            }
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
            bindable.SetValueCore(BindingContextProperty, value, null);
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path)
            => self.SetBinding(targetProperty, new Binding(path));
    }
}
