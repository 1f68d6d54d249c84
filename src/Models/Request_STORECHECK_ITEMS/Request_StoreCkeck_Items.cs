/*
 * Models the envelope of a store-check items response, whose Result.Detalle.List holds the rows
 * from ListItemStore.cs. FromJson reads with this namespace's Converter.Settings once
 * DNUtils.ValidarJson accepts the text. Otherwise it returns an empty instance with every property
 * null.
 */
namespace StoreExecution.Models.Request_STORECHECK_ITEMS
{
    using System.Collections.Generic;

   
    using Newtonsoft.Json;
    using StoreExecution.Servicios;

    public partial class Request_StoreCkeck_Items
    {
        public static Request_StoreCkeck_Items FromJson(string json)
        {
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<Request_StoreCkeck_Items>(json, Converter.Settings);
            }
            return new Request_StoreCkeck_Items();
        }
    }

    public partial class Request_StoreCkeck_Items
    {
        /// <summary>
        /// Counters is an empty class, so its JSON contents are discarded when read.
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
        [JsonProperty("detalle")]
        public Detalle Detalle { get; set; }
    }

    public partial class Detalle
    {
        [JsonProperty("list")]
        public List[] List { get; set; }
    }

   
}
