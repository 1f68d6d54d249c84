/*
 * Holds the response's two note lists; the noteList1 and noteList2 keys both deserialize into the
 * same NoteList1 type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace StoreExecution.Models.RequestModels.MY_DASHBORD_NOTAS
{ 
    public partial class Result
    {
        [JsonProperty("noteList1")]
        public NoteList1 NoteList1 { get; set; }

        [JsonProperty("noteList2")]
        public NoteList1 NoteList2 { get; set; }
    }
}
