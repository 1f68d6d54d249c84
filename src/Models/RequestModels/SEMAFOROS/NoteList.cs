/*
 * A named note whose ranges arrive as one unparsed string in the "rangos" JSON field.
 */
using Newtonsoft.Json;

namespace StoreExecution.Models.RequestModels.SEMAFOROS
{
    public partial class NoteList
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("rangos")]
        public string Rangos { get; set; }
    }
}
