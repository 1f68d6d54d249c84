/*
 * Wraps a notification response whose result is an array of entries, each with an interview id, a
 * name and a total. FromJson falls back to an empty instance when DNUtils.ValidarJson rejects the
 * text.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using StoreExecution.Code;

namespace StoreExecution.Models.RequestModels.NOTIFICACION
{    
    public partial class RequestNotificacion
    {
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        /// <summary>
        /// An array here, left null on the fallback path, so callers iterating it must check for
        /// null.
        /// </summary>
        [JsonProperty("result")]
        public Result[] Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }

        public static RequestNotificacion FromJson(string json)
        {
            if (StoreExecution.Servicios.DNUtils.ValidarJson(json))
                return JsonConvert.DeserializeObject<RequestNotificacion>(json, Converter.Settings);
            else
                return new RequestNotificacion();
        }
    }

    public partial class Counters
    {
        [JsonProperty("RowCount")]
        public long RowCount { get; set; }

        [JsonProperty("GeoCount")]
        public long GeoCount { get; set; }
    }

    public partial class Result
    {
        /// <summary>
        /// The JSON key interViewId binds to the differently named IdInterViewId.
        /// </summary>
        [JsonProperty("interViewId")]
        public long IdInterViewId { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("total")]
        public long Total { get; set; }
    }
}
