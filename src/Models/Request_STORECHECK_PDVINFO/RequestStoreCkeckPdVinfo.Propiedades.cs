/*
 * Properties of the partial class RequestStoreCkeckPdVinfo, mapped through JsonProperty to the
 * keys counters, result, dataTableSchema, schema and resultMessage. Only result is typed in depth;
 * the schema fields and the message deserialize as plain objects.
 */
using Newtonsoft.Json;

namespace StoreExecution.Models.Request_STORECHECK_PDVINFO
{
    public partial class RequestStoreCkeckPdVinfo
    {
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        [JsonProperty("result")]
        public Result Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }
    }
}
