/*
 * Wraps a notes response. FromJson checks the text with DNUtils.ValidarJson before deserializing,
 * and the result section exposes eight note lists that all share one NoteList type.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using StoreExecution.Code;

namespace StoreExecution.Models.RequestModels.NG
{
    public partial class RequestNotasGlobales
    {
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        /// <summary>
        /// Result is a single object holding the eight lists, not an array.
        /// </summary>
        [JsonProperty("result")]
        public Result Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }

        /// <summary>
        /// Invalid input gives an empty instance with null sections instead of throwing.
        /// </summary>
        public static RequestNotasGlobales FromJson(string json)
        {
            if (StoreExecution.Servicios.DNUtils.ValidarJson(json))
                return JsonConvert.DeserializeObject<RequestNotasGlobales>(json, Converter.Settings);
            else
                return new RequestNotasGlobales();
        }
    }

    public partial class Counters
    {
    }

    public partial class Result
    {
        /// <summary>
        /// Each noteList key maps to its own property. A key missing from the JSON leaves that
        /// property null.
        /// </summary>
        [JsonProperty("noteList1")]
        public NoteList NoteList1 { get; set; }
               
        [JsonProperty("noteList2")]
        public NoteList NoteList2 { get; set; }

        [JsonProperty("noteList3")]
        public NoteList NoteList3 { get; set; }

        [JsonProperty("noteList4")]
        public NoteList NoteList4 { get; set; }

        [JsonProperty("noteList5")]
        public NoteList NoteList5 { get; set; }

        [JsonProperty("noteList6")]
        public NoteList NoteList6 { get; set; }

        [JsonProperty("noteList7")]
        public NoteList NoteList7 { get; set; }

        [JsonProperty("noteList8")]
        public NoteList NoteList8 { get; set; }
    }
}
