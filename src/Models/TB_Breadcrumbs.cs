/*
 * SQLite row that stores a breadcrumb text per screen name, with a PDV count and the time it was
 * last updated; the key is generated on insert.
 */
using System;
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Breadcrumbs")]
    public class TB_Breadcrumbs
    {
        [PrimaryKey, AutoIncrement]
        public int TB_BreadcrumbsId { get; set; }
        public string Nombre_Pantalla { get; set; }
        public string BreadCrumb { get; set; }
        public int CantPDVs { get; set; }
        public DateTime Fecha_Actualizacion { get; set; }

    }
}
