/*
 * SQLite row for one audit shown on a dashboard, with score, color, date text, store and seller
 * data, distance, alerts and coordinates. Members marked [Ignore] are computed or used only for
 * display and are not stored.
 */
using System;
using SQLite;
using System.Globalization;

namespace StoreExecution.Models
{
    [Table("TB_MyDashboard_Auditorias")]
    public class TB_MyDashboard_Auditorias
    {

        [PrimaryKey, AutoIncrement]
        public int TB_MyDashboard_AuditoriasId { get; set; }
        public string Id { get; set; }
        public string Thumbnail { get; set; }
        public double Nota { get; set; }
        public string Color { get; set; }
        public string Fecha { get; set; }
        /// <summary>
        /// Parses Fecha with Convert.ToDateTime under the current culture, then formats day and
        /// abbreviated month in the es-CO culture and uppercases the result. A null or empty Fecha
        /// is returned unchanged, and text that does not parse throws FormatException.
        /// </summary>
        [Ignore]
        public string FechaFormato
        {
            get
            {

                return !string.IsNullOrEmpty(Fecha) ? Convert.ToDateTime(Fecha).ToString("dd MMM", CultureInfo.GetCultureInfo("es-CO")).ToUpper() : Fecha;
            }
        }

        public DateTime FechaAuditoria { get; set; }
        public string Nombre { get; set; }
        public string Vendedor { get; set; }
        public string Canal { get; set; }
        /// <summary>
        /// Strips a leading 1, 2 or 3 from TipoTienda, so "2ABC" shows as "ABC" while "4ABC" stays
        /// whole. Only the first character is checked, and null or empty passes through.
        /// </summary>
        [Ignore]
        public string TipoTiendaItem
        {
            get { return !string.IsNullOrEmpty(TipoTienda) ? (TipoTienda.StartsWith("1") || TipoTienda.StartsWith("2") || TipoTienda.StartsWith("3")) ? TipoTienda.Substring(1) : TipoTienda : TipoTienda; }
        }
        public string TipoTienda { get; set; }
        public decimal Distancia { get; set; }
        public string TipoDistancia { get; set; }
        public string Alertas { get; set; }
        /// <summary>
        /// MostrarAlertas can be written but is not stored, so it is false again when rows are read
        /// back.
        /// </summary>
        [Ignore]
        public bool MostrarAlertas { get; set; }
        public string Latitud { get; set; }
        public string Longitud { get; set; }
        public DateTime Fecha_Comparar { get; set; }

        public bool EsNuevo { get; set; }
        public string interviewId { get; set; }
        public TipoPantallaEnum TipoPantalla { get; set; }
    }
}
