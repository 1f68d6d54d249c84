/*
 * Holds two 64-bit counts, mapped by JsonProperty to the RowCount and GeoCount keys of a JSON
 * payload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.FILTROS
{ 
    public partial class Counters
    {
        [JsonProperty("RowCount")]
        public long RowCount { get; set; }

        [JsonProperty("GeoCount")]
        public long GeoCount { get; set; }
    }
}
