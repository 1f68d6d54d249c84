/*
 * Response model for the filters service, read from the "counters", "result", "dataTableSchema",
 * "schema" and "resultMessage" fields. FromJson checks the text with DNUtils.ValidarJson before
 * deserializing it with Converter.Settings.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.FILTROS
{ 
    public partial class RequestFiltros
    {
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        [JsonProperty("result")]
        public Result[] Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }

        public static RequestFiltros FromJson(string json)
        {
            // When ValidarJson rejects the text, the result is a new RequestFiltros with every
            // property null, so callers must check Result for null rather than catch an exception.
            if (StoreExecution.Servicios.DNUtils.ValidarJson(json))
                return JsonConvert.DeserializeObject<RequestFiltros>(json, Converter.Settings);
            else
                return new RequestFiltros();
        }
    }  
}
