// Stand-in for Xamarin.Forms: VisualElement, View, resources, styles, behaviors and gesture recognizers (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class VisualElement : Element
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create("WidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create("HeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create("MinimumWidthRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create("MinimumHeightRequest", typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create("IsEnabled", typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create("Opacity", typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create("IsFocused", typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create("Style", typeof(Style), typeof(VisualElement), null);

        ResourceDictionary _resources;
        IList<Behavior> _behaviors;
        INavigation _navigation;

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set => _resources = value;
        }

        internal ResourceDictionary ResourcesIfAny => _resources;

        public IList<Behavior> Behaviors
            => _behaviors ?? (_behaviors = new AttachedCollection<Behavior>(this));

        public INavigation Navigation => _navigation ?? (_navigation = new NavigationProxy(this));

        public bool Focus()
        {
            // Xamarin.Forms asks a renderer through FocusChangeRequested and returns false when
            // none answers. This stub marks the element focused and returns true with no renderer.
            if (IsFocused) return true;
            SetValueFromBinding(IsFocusedProperty, true);
            return true;
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create("Margin", typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        IList<IGestureRecognizer> _gestureRecognizers;

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers
            => _gestureRecognizers ?? (_gestureRecognizers = new ElementCollection<IGestureRecognizer>(this));

        internal override IEnumerable<Element> LogicalChildren
            => _gestureRecognizers == null ? Enumerable.Empty<Element>() : _gestureRecognizers.OfType<Element>();
    }

    #region Resources and styles
    /// <summary>
    /// Lookups see only keys added to this dictionary. Xamarin.Forms also searches
    /// MergedDictionaries and accepts keyless styles as implicit styles.
    /// </summary>
    public class ResourceDictionary
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
        }

        public bool TryGetValue(string key, out object value) => _inner.TryGetValue(key, out value);
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        /// <summary>
        /// TargetType is settable and Style has a parameterless constructor here, whereas
        /// Xamarin.Forms takes the target type in the Style constructor.
        /// </summary>
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }
    #endregion

    #region Behaviors
    public abstract class Behavior : BindableObject
    {
        internal Behavior(Type associatedType) { AssociatedType = associatedType; }

        protected Type AssociatedType { get; }

        internal void AttachTo(BindableObject bindable)
        {
            // A null bindable throws InvalidOperationException here, whereas Xamarin.Forms throws
            // ArgumentNullException first.
            if (!AssociatedType.IsInstanceOfType(bindable))
                throw new InvalidOperationException("bindable not an instance of AssociatedType");
            OnAttachedTo(bindable);
        }

        protected virtual void OnAttachedTo(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            OnAttachedTo((T)bindable);
        }

        protected virtual void OnAttachedTo(T bindable) { }

        protected virtual void OnDetachingFrom(T bindable) { }
    }

    /// <summary>Behaviors attached to an element when they are added to its list.</summary>
    internal sealed class AttachedCollection<T> : ObservableCollection<T> where T : Behavior
    {
        readonly BindableObject _owner;

        public AttachedCollection(BindableObject owner) { _owner = owner; }

        /// <summary>
        /// Only insertion is hooked, so removing or clearing behaviors does not detach them and
        /// OnDetachingFrom is not called, unlike in Xamarin.Forms.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.AttachTo(_owner);
        }
    }
    #endregion

    #region Gestures
    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create("NumberOfTapsRequired", typeof(int), typeof(TapGestureRecognizer), 1);

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }

        public event EventHandler Tapped;

        /// <summary>A tap on the view: runs the command (when it can execute) and raises Tapped.</summary>
        public void SendTapped(View sender)
        {
            var cmd = Command;
            var parameter = CommandParameter;
            if (cmd != null && cmd.CanExecute(parameter))
                cmd.Execute(parameter);
            // Handlers get EventArgs.Empty here, whereas Xamarin.Forms passes a TappedEventArgs
            // that carries CommandParameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }
    #endregion
}
