/*
 * Reads a store-check point-of-sale response with FromJson, using this namespace's
 * Converter.Settings once DNUtils.ValidarJson accepts the text, and an empty instance otherwise.
 * Pdv describes one point of sale: interview and PDV identifiers, a name, coordinates kept as
 * text, several location and sales text fields, an alert count and a thumbnail.
 */
using Newtonsoft.Json;
using StoreExecution.Servicios;



namespace StoreExecution.Models.Request_STORECHECK_PDVINFO
{
    public partial class RequestStoreCkeckPdVinfo
    {
        public static RequestStoreCkeckPdVinfo FromJson(string json) {
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<RequestStoreCkeckPdVinfo>(json, Converter.Settings);
            }
            return new RequestStoreCkeckPdVinfo();
        }
    }

    public partial class Pdv
    {
        [JsonProperty("InterviewId")]
        public long InterviewId { get; set; }

        /// <summary>
        /// PDVRefId is a string while PDVId is a long, so a numeric JSON value for PDVRefId is kept
        /// as its text.
        /// </summary>
        [JsonProperty("PDVRefId")]
        public string PdvRefId { get; set; }

        [JsonProperty("PDVId")]
        public long PdvId { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("Cluster")]
        public string Cluster { get; set; }

        [JsonProperty("Enrejado")]
        public string Enrejado { get; set; }

        [JsonProperty("Vendedor")]
        public string Vendedor { get; set; }

        [JsonProperty("Pais")]
        public string Pais { get; set; }

        [JsonProperty("Ciudad")]
        public string Ciudad { get; set; }

        [JsonProperty("Region")]
        public string Region { get; set; }

        [JsonProperty("Canal")]
        public string Canal { get; set; }

        [JsonProperty("Gec")]
        public string Gec { get; set; }

        /// <summary>
        /// Alertas is an int: a value outside the Int32 range or a JSON null throws during
        /// deserialization, and a missing key leaves 0.
        /// </summary>
        [JsonProperty("alertas")]
        public int Alertas { get; set; }

        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
    }

    
}
