/*
 * SQLite row for one gallery photo of an interview: attribute id, description, thumbnail and photo
 * strings, under a generated key.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_StoreCheck_Galerias")]
    public class TB_StoreCheck_Galerias
    {
        [PrimaryKey, AutoIncrement]
        public int TB_StoreCheck_GaleriasId { get; set; }
        public string InterviewID { get; set; }
        public string attributeId { get; set; }
        public string description { get; set; }
        public string thumbnail { get; set; }
        public string photo { get; set; }
    }
}
