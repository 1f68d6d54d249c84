/*
 * One named note category, with its items, read from the "name" and "list" JSON fields.
 */
using Newtonsoft.Json;

namespace StoreExecution.Models.RequestModels.MY_DASHBORD_NOTAS
{
    public partial class NoteList1
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("list")]
        public List[] List { get; set; }
    }
}
