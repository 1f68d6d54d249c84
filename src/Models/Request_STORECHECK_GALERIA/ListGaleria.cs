/*
 * Defines one gallery row: the interview and attribute it belongs to, a description, and thumbnail
 * and photo strings. Key names follow the casing of the incoming JSON, such as InterviewID beside
 * attributeId.
 */
namespace StoreExecution.Models.Request_STORECHECK_GALERIA
{
    using System.Collections.Generic;
 
    using Newtonsoft.Json;
    using StoreExecution.Servicios;

    public partial class List
    {
        [JsonProperty("InterviewID")]
        public long InterviewId { get; set; }

        [JsonProperty("attributeId")]
        public long AttributeId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("photo")]
        public string Photo { get; set; }
    }
}
