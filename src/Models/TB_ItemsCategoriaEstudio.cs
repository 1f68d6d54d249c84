/*
 * SQLite row for one item of a study category, linked through TB_CategoriasEstudioId. It holds
 * name, full name, decimal value, color, an integer range from Rango_ini to Rango_fin, and size
 * data kept as strings.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_ItemsCategoriaEstudio")]
    public class TB_ItemsCategoriaEstudio
    {
        [PrimaryKey, AutoIncrement]
        public int TB_ItemsCategoriaEstudioId { get; set; }
        public int TB_CategoriasEstudioId { get; set; }
        public string Ite_Name { get; set; }
        public string Ite_FullName { get; set; }
        public decimal Ite_Valor { get; set; }
        public string Ite_Color { get; set; }
        /// <summary>
        /// Nothing here checks that Rango_ini is not greater than Rango_fin.
        /// </summary>
        public int Rango_ini { get; set; }
        public int Rango_fin { get; set; }
        public string Ancho { get; set; }
        public string Alto { get; set; }
        public string SizeValue { get; set; }
        public string SizeName { get; set; }
    }
}
