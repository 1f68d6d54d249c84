/*
 * Exposes a bindable Categorias collection on a content view. Whenever a non-null collection is
 * assigned, the change handler copies it into the TilesViewModel held as the view's binding
 * context.
 */
using StoreExecution.ViewModels;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tiles : ContentView
    {
        /// <summary>
        /// Binding defaults to two-way, so a bound source also receives values set on the control.
        /// The null default means nothing reaches the view model until a collection is assigned.
        /// </summary>
        public static readonly BindableProperty CategoriasProperty = BindableProperty.Create("Categorias", typeof(ObservableCollection<Categories>), typeof(Tiles), null, BindingMode.TwoWay, propertyChanged: CategoriasChanged);

        public Tiles()
        {
            InitializeComponent();
        }

        public ObservableCollection<Categories> Categorias
        {
            get
            {
                return (ObservableCollection<Categories>)GetValue(CategoriasProperty);
            }
            set
            {
                SetValue(CategoriasProperty, value);
            }
        }

        private static void CategoriasChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null assignments are ignored, which leaves the view model's previous collection in
            // place.
            if (bindable != null && newValue != null)
            {
                var control = (Tiles)bindable;
                (control?.BindingContext as TilesViewModel).Categorias = (ObservableCollection<Categories>)newValue;
                control.Categorias = (ObservableCollection<Categories>)newValue;
            }
        }
    }
}
