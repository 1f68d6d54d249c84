/*
 * Groups an item's properties, KPIs and OlaKPIs. Properties are held both in a string-keyed
 * dictionary and in a list, and nothing here keeps the two in step.
 */
using System.Collections.Generic;

namespace StoreExecution.Models
{
    public class ItemInfo
    {
        public Dictionary<string,Property> Properties { get; set; }
        public List<Property> PropertiesList { get; set; }
        public Dictionary<string, KPI> KPI { get; set; }
        public Dictionary<string, OlaKPI> OlaKPI { get; set; }

        /// <summary>
        /// All four collections start empty and are never null after construction.
        /// </summary>
        public ItemInfo()
        {
            Properties = new Dictionary<string, Property>();
            KPI = new Dictionary<string, KPI>();
            OlaKPI = new Dictionary<string, OlaKPI>();
            PropertiesList = new List<Property>();
        }
    }
}
