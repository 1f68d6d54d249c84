using Xamarin.Forms;

namespace StoreExecution.Views.UserControls
{
    /// <summary>
    /// Celda de lista con color de fondo para el elemento seleccionado
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        #region Propiedades
        /// <summary>
        /// The cell only stores this color. Nothing in this class applies it to the selected row.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(ExtendedViewCell), default(Color));

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }
        #endregion
    }
}
