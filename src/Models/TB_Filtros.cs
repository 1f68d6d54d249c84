/*
 * Two SQLite tables for filter configuration. TB_Dependencias_x_Filtro links a child type to a
 * parent type for each screen and level. TB_Filtros_X_Pantalla lists each filter of a screen with
 * its order, types, text, flags, level, scope and selected value.
 */
using SQLite;

namespace StoreExecution.Models
{
    /// <summary>
    /// Id is a string here and no key attribute is declared.
    /// </summary>
    [Table("TB_Dependencias_x_Filtro")]
    public class TB_Dependencias_x_Filtro
    {
        public string TipoHijo { get; set; }
        public string Id { get; set; }
        public string TipoPadre { get; set; }
        public string Pantalla { get; set; }
        public int Nivel { get; set; }
    }


    [Table("TB_Filtros_X_Pantalla")]
    public class TB_Filtros_X_Pantalla
    {
        /// <summary>
        /// Generated key; the string ID further down is a separate field. Nivel is text in this
        /// table, while the dependency table stores it as an int.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int TB_Filtros_X_PantallaId { get; set; }
        public string Cof_Pantalla { get; set; }
        public int Cof_OrdenPantalla { get; set; }
        public short Cof_OrdenFiltroPantalla { get; set; }
        public string ObjectType { get; set; }
        public string ParentType { get; set; }
        public string Text { get; set; }
        public bool Enable { get; set; }
        public bool FilterRequiered { get; set; }
        public bool Visible { get; set; }
        public string ID { get; set; }
        public string Nivel { get; set; }
        public string Type { get; set; }
        public string Alcance { get; set; }
        public string ValorSeleccionado { get; set; }

    }

}
