/*
 * SQLite row that names one category within a study. TB_EstudioId holds the study id as a long,
 * and no foreign-key constraint is declared.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_CategoriasEstudio")]
    public class TB_CategoriasEstudio
    {
        [PrimaryKey, AutoIncrement]
        public int TB_CategoriasEstudioId { get; set; }
        public long TB_EstudioId { get; set; }
        public string Cat_Name { get; set; }
    }
}
