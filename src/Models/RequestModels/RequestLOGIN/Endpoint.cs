/*
 * JSON shapes from the login response: a named service endpoint with its URL, and a role with a
 * numeric id and a name.
 */
using Newtonsoft.Json;

namespace StoreExecution.Models.RequestModels.RequestLOGIN
{
    public partial class Endpoint
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    public partial class Role
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
