/*
 * Map point with decimal latitude and longitude plus two free-form dictionaries. The constructor
 * creates both dictionaries empty, so callers can add entries without null checks.
 */
using System.Collections.Generic;

namespace StoreExecution.Models
{
    public class GeoInfo
    {
        #region Properties

        public decimal lat { get; set; }
        public decimal lng { get; set; }
        public Dictionary<string, object> data { get; set; }
        public Dictionary<string, object> options { get; set; }

        #endregion

        public GeoInfo()
        {
            data = new Dictionary<string, object>();
            options = new Dictionary<string, object>();
        }
    }

}
