/*
 * SQLite row for one measured item of an interview, with ID, variable, item, measurement and
 * alerts stored as strings.
 */
using System;
using SQLite;
using StoreExecution.Servicios;

namespace StoreExecution.Models
{
    [Table("TB_StoreCheck_Items")]
    public class TB_StoreCheck_Items
    {
        [PrimaryKey, AutoIncrement]
        public int TB_StoreCheck_ItemsId { get; set; }
        public string ID { get; set; }
        /// <summary>
        /// Numeric view of ID that is not stored. It is 0 when DNUtils.IsNumeric rejects ID;
        /// otherwise Convert.ToInt32 parses it, and that call throws OverflowException for values
        /// beyond the int range.
        /// </summary>
        [Ignore]
        public int PdvId
        {
            get
            {
                return DNUtils.IsNumeric(ID) ? Convert.ToInt32(ID) : 0;

            }
        }
        public string Variable { get; set; }
        public string Variableid { get; set; }
        public string Item { get; set; }
        public string Medicion { get; set; }
        public string Alertas { get; set; }
    }
}
