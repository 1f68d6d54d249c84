using System;
using System.Globalization;
using Xamarin.Forms;

namespace StoreExecution.Code
{
    /// <summary>
    /// Convierte la nota de una ruta en el color con que la ruta quedó guardada en TB_MyDashboard_Rutas.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value is passed to the lookup as null.
                string strColor = App.DbUtiles.GetColorTB_MyDashboard_Rutas(value?.ToString());
                if (!string.IsNullOrEmpty(strColor))
                    return Color.FromHex(strColor.Trim());
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            // Black is used when no color is stored, or when the lookup or the hex parse throws.
            return Color.Black;
        }

        /// <summary>
        /// One-way bindings only: converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
