/*
 * SQLite row for one study with its client and its per-study endpoint URLs.
 * EstudioEqualiterComparer treats two studies as the same when their Id matches, so LINQ calls
 * such as Distinct that take it drop repeated studies.
 */
using System.Collections.Generic;
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Estudio")]
    public class TB_Estudio
    {
        public int Id { get; set; }
        /// <summary>
        /// TB_EstudioId is a separate int from Id, and the comparer ignores it along with every
        /// name and URL field.
        /// </summary>
        public int TB_EstudioId { get; set; }
        public string Est_Name { get; set; }
        public long P_ClienteId { get; set; }
        public string P_NombreCliente { get; set; }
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
    }

    public class EstudioEqualiterComparer : IEqualityComparer<TB_Estudio>
    {
        /// <summary>
        /// Two nulls are equal and one null is not; otherwise only Id decides. Example: two studies
        /// with Id 7 and different names are equal.
        /// </summary>
        public bool Equals(TB_Estudio x, TB_Estudio y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null | y == null)
            {
                return false;
            }
            else if (x.Id == y.Id)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The hash comes from Id alone, consistent with Equals, so equal studies get the same
        /// hash.
        /// </summary>
        public int GetHashCode(TB_Estudio obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
