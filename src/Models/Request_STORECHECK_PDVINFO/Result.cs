/*
 * Wraps the pdv JSON object in a typed Pdv property.
 */
namespace StoreExecution.Models.Request_STORECHECK_PDVINFO
{
    public class Result
    {
        [Newtonsoft.Json.JsonProperty("pdv")]
        public Pdv Pdv { get; set; }
    }
}
