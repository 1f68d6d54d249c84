/*
 * SQLite row for one score on a dashboard: id, name, full name, value, color and order all as
 * text, plus an EsICE flag and the screen type the row belongs to. The key is generated on insert.
 */
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_MyDashboard_Notas")]
    public class TB_MyDashboard_Notas
    {
        [PrimaryKey, AutoIncrement]
        public int TB_Notas_MyDashboardId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Value { get; set; }
        public string Color { get; set; }
        public string Order { get; set; }
        public bool EsICE { get; set; }
        public TipoPantallaEnum TipoPantalla { get; set; }
    }
}
