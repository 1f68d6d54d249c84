/*
 * SQLite row for one alert item of an interview; the order id and interview id are kept as
 * strings.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_StoreCheck_Alertas")]
    public class TB_StoreCheck_Alertas
    {
        [PrimaryKey, AutoIncrement]
        public int TB_StoreCheck_AlertasId { get; set; }
        public string interviewId { get; set; }
        public string OrdenId { get; set; }
        public string Item { get; set; }
    }
}
