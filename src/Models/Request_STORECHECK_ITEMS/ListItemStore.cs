/*
 * Defines one store-check item row: a Variable name, its Variableid, an Item and a Medicion
 * string, and an ID. Variableid and Id are longs, so a JSON null in either throws, while a missing
 * key leaves 0.
 */
namespace StoreExecution.Models.Request_STORECHECK_ITEMS
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using StoreExecution.Servicios;

    public partial class List
    {
        [JsonProperty("variable")]
        public string Variable { get; set; }

        [JsonProperty("variableid")]
        public long Variableid { get; set; }

        [JsonProperty("item")]
        public string Item { get; set; }

        [JsonProperty("medicion")]
        public string Medicion { get; set; }

        [JsonProperty("ID")]
        public long Id { get; set; }
    }
}
