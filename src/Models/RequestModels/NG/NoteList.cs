/*
 * A named category of global notes; ConsultaNotasGlobalesAPI stores each List entry as an item of
 * that category.
 */
using Newtonsoft.Json;

namespace StoreExecution.Models.RequestModels.NG
{
    public partial class NoteList
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("list")]
        public List[] List { get; set; }
    }
}
