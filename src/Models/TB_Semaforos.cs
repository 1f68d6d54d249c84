/*
 * SQLite row for one semaphore entry: category, value, color and a text field, all strings, under
 * a generated Id.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Semaforos")]
    public class TB_Semaforos
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Categoria { get; set; }
        public string Valor { get; set; }
        public string Color { get; set; }
        public string Texfro { get; set; }

    }
}
