/*
 * Describes one column of a query result: id, display title and text, source field, type and
 * order. The constructor sets only Title to empty, so the other strings start null and ID and
 * Order start without a value.
 */
namespace StoreExecution.Models
{
    public class DataSchema
    {
        #region Properties

        public int? ID { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Field { get; set; }
        public string Tipo { get; set; }
        public int? Order { get; set; }

        #endregion

        public DataSchema()
        {
            Title = string.Empty;
        }
    }

}
