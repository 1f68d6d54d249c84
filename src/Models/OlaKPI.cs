/*
 * Plain record shaped like KPI with an added KPIID field. It has no ordering or equality logic, so
 * default reference equality applies.
 */
namespace StoreExecution.Models
{
    public class OlaKPI
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public double? Value { get; set; }
        public string Color { get; set; }
        public int Orden { get; set; }
        public int KPIID { get; set; }
    }
}
