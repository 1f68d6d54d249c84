/*
 * Wraps a response whose result holds an array of note lists, deserialized with this namespace's
 * shared settings.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.SEMAFOROS   
{
    public partial class RequestSemaforos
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

        /// <summary>
        /// Deserializes directly with no ValidarJson check. Malformed JSON therefore throws a
        /// JsonReaderException, and null input throws ArgumentNullException.
        /// </summary>
        public static RequestSemaforos FromJson(string json) => JsonConvert.DeserializeObject<RequestSemaforos>(json, StoreExecution.Models.RequestModels.SEMAFOROS.Converter.Settings);
    }
}
