/*
 * Extends the map pin with six extra string properties that travel with each pin; none is checked
 * here.
 */
using Xamarin.Forms.Maps;

namespace StoreExecution
{
    public class CustomPin : Pin
    {
        public string Url { get; set; }
        public string Color { get; set; }
        public string Nota { get; set; }

        public string Vendedor { get; set; }

        public string Canal { get; set; }

        public string TipoTienda { get; set; }
    }
}
