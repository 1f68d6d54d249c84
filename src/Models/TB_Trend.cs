/*
 * SQLite row for one trend point of a category item, linked through TB_ItemCategoriasEstudioId,
 * with name, value and color as text.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Trend")]
    public class TB_Trend
    {
        [PrimaryKey, AutoIncrement]
        public int TB_TrendId { get; set; }
        public int TB_ItemCategoriasEstudioId { get; set; }
        public string Tre_Name { get; set; }
        public string Tre_Value { get; set; }
        public string Tre_Color { get; set; }
    }
}
