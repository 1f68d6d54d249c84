/*
 * SQLite row that pairs an interview id with a name and a long total; no key attribute is
 * declared.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Notificacion")]
    public class TB_Notificacion
    {
        public long InterviewId { get; set; }
        public string Nombre { get; set; }
        public long Total { get; set; }
    }
}
