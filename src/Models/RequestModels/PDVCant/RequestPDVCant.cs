/*
 * Wraps a response whose result is left as an untyped object, with row and geo counts held in
 * Counters. FromJson returns an empty instance when DNUtils.ValidarJson rejects the input.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace StoreExecution.Models.RequestModels.PDVCant
{  
    public partial class RequestPDVCant
    {
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores JSON objects and arrays as tokens and primitives as
        /// plain values. Callers must inspect the runtime type.
        /// </summary>
        [JsonProperty("result")]
        public object Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }

        public static RequestPDVCant FromJson(string json)
        {
            if (StoreExecution.Servicios.DNUtils.ValidarJson(json))
                return JsonConvert.DeserializeObject<RequestPDVCant>(json, Converter.Settings);
            else
                return new RequestPDVCant();
        }  
    }

    public partial class Counters
    {
        [JsonProperty("RowCount")]
        public long RowCount { get; set; }

        [JsonProperty("GeoCount")]
        public long GeoCount { get; set; }
    }
}
