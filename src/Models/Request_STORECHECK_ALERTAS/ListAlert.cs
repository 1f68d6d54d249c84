/*
 * Defines one row of the store-check alerts list: an OrdenId and an Item string.
 */
namespace StoreExecution.Models.Request_STORECHECK_ALERTAS
{
    using System.Collections.Generic;
  
   
    using Newtonsoft.Json;
    using StoreExecution.Servicios;
   


    public partial class List
    {
        [JsonProperty("OrdenId")]
        public long OrdenId { get; set; }

        [JsonProperty("Item")]
        public string Item { get; set; }
    }
}
