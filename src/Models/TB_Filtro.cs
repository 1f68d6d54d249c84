/*
 * SQLite row for one filter definition: id, parent id, type, name, required flag, level, order,
 * page number and record count. No key attribute is declared.
 */
using System;
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Filtro")]
    public class TB_Filtro
    {
        public int Id { get; set; }   
        public int ParentId { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public bool Required { get; set; }
        public int Nivel { get; set; }
        public string Id_Torlelin { get; set; }
        public int Orden { get; set; }
        public int Pagina { get; set; }
        public int CantidadRegistros { get; set; }
    }
}
