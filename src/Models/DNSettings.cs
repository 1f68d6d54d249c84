/*
 * SQLite-mapped row that holds the selected environment, client and study, a set of endpoint URL
 * strings and the semaphore settings. Every member is a plain auto-property, so this type neither
 * reads nor validates any value.
 */
using System;
using SQLite;

namespace StoreExecution.Models
{
    [Table("DNSettings")]
    public class DNSettings
    {
        /// <summary>
        /// The database generates DNSettingsId on insert because of AutoIncrement, and sqlite-net
        /// writes the new key back into the object.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int DNSettingsId { get; set; }
        public string P_Environment { get; set; }
        /// <summary>
        /// Client and study ids are long, while the table key is an int.
        /// </summary>
        public long P_ClienteId { get; set; }
        public string P_NombreCliente { get; set;}
        public long P_EstudioId { get; set; }
        public string P_NombreEstudio { get; set; }
        public string P_Urlpdvcant { get; set; }
        public string P_Urlnotasglobales { get; set; }
        public string P_Urlfilters { get; set; }
        public string P_UrlMy_DashBoard_Notas { get; set; }
        public string P_UrlMy_DashBoard_Rutas { get; set; }
        public string P_UrlMy_DashBoard_Notas_Auditorias { get; set; }
        public string P_UrlPantallas { get; set; }
        public string P_UrlDetalle_Notas { get; set; }
        public string P_UrlDetalle_PdvInfo { get; set; }
        public string P_UrlDetalle_Items { get; set; }
        public string P_UrlDetalle_Galerias { get; set; }
        public string P_UrlDetalle_Alertas { get; set; }
        public string P_UrlNotificaciones { get; set; }
        public string P_UrlNoticacionRevisada { get; set; }
        public string P_UrlCambiarFotoPerfil { get; set; }
        public string P_UrlEstadoFiltros { get; set; }
        public string P_UrlCambiarEstadoFiltros { get; set; }
        public string P_UrlGetSemaforos { get; set; }
        /// <summary>
        /// The grouping id is kept as text, not as a number.
        /// </summary>
        public string P_AgrupadorId { get; set; }
        public string P_AgrupadorNombre { get; set; }
        /// <summary>
        /// These three semaphore settings lack the P_ prefix that the other settings use, and
        /// SemaforObjectType is stored as a 16-bit integer.
        /// </summary>
        public bool SemaforoGenerico { get; set; }
        public Int16 SemaforObjectType { get; set; }
        public string SemaforoName { get; set; }
    }
}
