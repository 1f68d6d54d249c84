/*
 * SQLite row for one route summary. Score, color, alerts and PDV count are stored as text,
 * alongside numeric views of them that are not stored.
 */
using System;
using SQLite;
using System.Globalization;
using StoreExecution.Servicios;

namespace StoreExecution.Models
{
    [Table("TB_MyDashboard_Rutas")]
    public class TB_MyDashboard_Rutas
    {
        [PrimaryKey, AutoIncrement]
        public int TB_MyDashboard_RutasId { get; set; }
        public string Ruta { get; set; }
        public string Nombre { get; set; }
        public string Nota { get; set; }
        public string Color { get; set; }
        public string Alertas { get; set; }
        public string PDV { get; set; }
        /// <summary>
        /// Gives 0 when DNUtils.IsNumeric rejects the text; otherwise Convert.ToInt32 parses it
        /// with the current culture.
        /// </summary>
        [Ignore]
        public int AlertasEntero
        {
            get { return DNUtils.IsNumeric(Alertas) ? Convert.ToInt32(Alertas) : 0; }
        }
        [Ignore]
        public int PdvEntero
        {
            get { return DNUtils.IsNumeric(PDV) ? Convert.ToInt32(PDV) : 0; }
        }
        /// <summary>
        /// Both '.' and ',' are replaced with the current culture's currency decimal separator
        /// before parsing. In a culture that uses ',', "4.5" and "4,5" both give 4.5.
        /// </summary>
        [Ignore]
        public decimal NotaEntero
        {
            get { return DNUtils.IsNumeric(Nota) ? Convert.ToDecimal(Nota.Replace(".", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)) : decimal.Zero; }
        }
    }
}
