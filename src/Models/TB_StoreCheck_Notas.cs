/*
 * SQLite row for one score of a store check. Every field but the key is a string, so ordering by
 * Order in a query compares text, not numbers.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_StoreCheck_Notas")]
    public class TB_StoreCheck_Notas
    {
        [PrimaryKey, AutoIncrement]
        public int TB_StoreCheck_NotasId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Value { get; set; }
        public string Order { get; set; }
        public string Color { get; set; }
    }
}
