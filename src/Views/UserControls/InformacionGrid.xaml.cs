/*
 * A reusable view that shows a count text and runs a bound command when the text or the refresh
 * image is tapped. TextoInformacion is copied into a private InformacionGridViewModel that is
 * bound to LayoutInformacion. The inner layout therefore reads the view model, while the outer
 * control exposes plain bindable properties.
 */
using System;
using System.Windows.Input;
using StoreExecution.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StoreExecution.Views.UserControls
{
    /// <summary>
    /// Cantidad de registros cargados en una grilla, con la opción de refrescarla
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformacionGrid : ContentView
    {
        #region Propiedades
        /// <summary>
        /// The default mode is TwoWay, so a binding with no mode can carry values back to its
        /// source. The change callback forwards every new value to the inner view model.
        /// </summary>
        public static readonly BindableProperty TextoInformacionProperty =
            BindableProperty.Create(propertyName: "TextoInformacion",
                                    returnType: typeof(string),
                                    declaringType: typeof(InformacionGrid),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: TextoInformacionChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(propertyName: "Command",
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(InformacionGrid),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay);

        public string TextoInformacion
        {
            get { return (string)GetValue(TextoInformacionProperty); }
            set { SetValue(TextoInformacionProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Created in the constructor and never replaced; TextoInformacionChanged writes through
        /// it.
        /// </summary>
        private readonly InformacionGridViewModel ObjViewModel;
        #endregion

        #region Constructores
        public InformacionGrid()
        {
            InitializeComponent();

            // TextoInformacion still holds its default null here, because property values and
            // bindings are applied after construction. Later values arrive through
            // TextoInformacionChanged.
            ObjViewModel = new InformacionGridViewModel { TextoCantidad = TextoInformacion };
            LayoutInformacion.BindingContext = ObjViewModel;

            // One recognizer is shared by the label and the image, so a tap on either runs the
            // same refresh.
            var tapRefrescar = new TapGestureRecognizer();
            tapRefrescar.Tapped += Mt_Refrescar_Tapped;
            LblInformacion.GestureRecognizers.Add(tapRefrescar);
            ImagenRefrescar.GestureRecognizers.Add(tapRefrescar);
        }
        #endregion

        #region Metodos
        static void TextoInformacionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as InformacionGrid;
            // ObjViewModel is null until the constructor assigns it, so a change raised before
            // that is ignored. A new value that is not a string becomes null.
            if (control?.ObjViewModel != null)
                control.ObjViewModel.TextoCantidad = newValue as string;
        }

        private void Mt_Refrescar_Tapped(object sender, EventArgs e)
        {
            // Execute gets a null parameter, so commands bound here must not need one. A command
            // whose CanExecute returns false is skipped without notice.
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
        #endregion
    }
}
