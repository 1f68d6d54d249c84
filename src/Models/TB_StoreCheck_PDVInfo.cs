/*
 * SQLite row with the details of one PDV for an interview: ids, a reference, coordinates kept as
 * strings, segmentation and location fields, seller, thumbnail and an alert count.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_StoreCheck_PDVInfo")]
    public class TB_StoreCheck_PDVInfo
    {

        [PrimaryKey, AutoIncrement]
        /* Guardar el Id del registro automaticamente*/
        public int TB_StoreCheck_PDVInfoId { get; set; }
        /// <summary>
        /// PdvId and InterviewId are long while the table key is an int; callers must parse
        /// Latitude and Longitude themselves.
        /// </summary>
        public long PdvId { get; set; }
        public string Nombre { get; set; }
        public long InterviewId { get; set; }
        public string PdvRefId { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Cluster { get; set; }
        public string Enrejado { get; set; }
        public string Vendedor { get; set; }
        public string Pais { get; set; }
        public string Ciudad { get; set; }
        public string Region { get; set; }
        public string Canal { get; set; }
        public string Thumbnail { get; set; }
        public string Gec { get; set; }
        public int Alertas { get; set; }
    }
}
