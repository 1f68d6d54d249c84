/*
 * Maps one JSON record with id, parent id, level, type id, name and order keys onto properties,
 * with the numbers held as 64-bit integers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.FILTROS
{ 
    public partial class Result
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("parentId")]
        public long ParentId { get; set; }

        [JsonProperty("level")]
        public long Level { get; set; }

        [JsonProperty("typeId")]
        public long TypeId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Stored as text, so ordering by it compares characters and "10" comes before "9".
        /// </summary>
        [JsonProperty("orden")]
        public string Orden { get; set; }
    }
}
