/*
 * Models the envelope of a store-check gallery response, whose Result.Galeria.List holds the rows
 * from ListGaleria.cs. FromJson reads with this namespace's Converter.Settings once
 * DNUtils.ValidarJson accepts the text. Otherwise it returns an empty instance, so Result and the
 * nested lists can be null.
 */
namespace StoreExecution.Models.Request_STORECHECK_GALERIA
{
    using System.Collections.Generic;

 
    using Newtonsoft.Json;
    using StoreExecution.Servicios;


    public partial class Request_StoreCkeck_Galeria
    {
        public static Request_StoreCkeck_Galeria FromJson(string json)
        {
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<Request_StoreCkeck_Galeria>(json, Converter.Settings);
            }
            return new Request_StoreCkeck_Galeria();
        }
    }

    public partial class Request_StoreCkeck_Galeria
    {
        /// <summary>
        /// Counters declares no properties, so anything under counters is dropped when read.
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
        [JsonProperty("galeria")]
        public Galeria Galeria { get; set; }
    }

    public partial class Galeria
    {
        [JsonProperty("list")]
        public List[] List { get; set; }
    }

   
}
