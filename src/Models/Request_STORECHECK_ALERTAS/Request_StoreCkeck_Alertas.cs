/*
 * Models the envelope of a store-check alerts response, whose Result.Alertas.List holds the rows
 * defined in ListAlert.cs. FromJson reads with this namespace's Converter.Settings once
 * DNUtils.ValidarJson accepts the text. Otherwise it returns an empty instance, whose nested
 * properties are all null.
 */
namespace StoreExecution.Models.Request_STORECHECK_ALERTAS
{
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using StoreExecution.Servicios;



    public partial class Request_StoreCkeck_Alertas
    {
        public static Request_StoreCkeck_Alertas FromJson(string json)
        {
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<Request_StoreCkeck_Alertas>(json, Converter.Settings);
            }
            return new Request_StoreCkeck_Alertas();
        }
    }

    public partial class Request_StoreCkeck_Alertas
    {
        /// <summary>
        /// Counters has no members, so every key under counters is discarded on read.
        /// </summary>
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

    public partial class Counters
    {
    }

    public partial class Result
    {
        [JsonProperty("alertas")]
        public Alertas Alertas { get; set; }
    }
    public partial class Alertas
    {
        [JsonProperty("list")]
        public List[] List { get; set; }
    }

   
}
