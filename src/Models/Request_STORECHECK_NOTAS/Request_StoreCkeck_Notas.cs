/*
 * Models the envelope of a store-check notes response. Result.NoteList1 holds a name and a list of
 * scored entries, each with a value, a color, an order and trend points. FromJson reads with this
 * namespace's Converter.Settings once DNUtils.ValidarJson accepts the text, and returns an empty
 * instance otherwise.
 */
namespace StoreExecution.Models.Request_STORECHECK_NOTAS
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using StoreExecution.Servicios;



    public partial class Request_StoreCkeck_Notas
    {
        public static Request_StoreCkeck_Notas FromJson(string json)
        {
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<Request_StoreCkeck_Notas>(json, Converter.Settings);
            }
            return new Request_StoreCkeck_Notas();
        }
    }

    public partial class Request_StoreCkeck_Notas
    {
        /// <summary>
        /// Counters carries no members, so the keys under counters are discarded on read.
        /// </summary>
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        [JsonProperty("result")]
        public Result Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }
    }

    public partial class Counters
    {
    }

    public partial class Result
    {
        [JsonProperty("noteList1")]
        public NoteList1 NoteList1 { get; set; }
    }

    public partial class NoteList1
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("list")]
        public List[] List { get; set; }
    }

    public partial class List
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        /// <summary>
        /// Value is a double: whole and fractional scores both load, a missing key leaves 0, and a
        /// JSON null throws.
        /// </summary>
        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// Order is held as text, so an ordinal string sort puts 10 before 9.
        /// </summary>
        [JsonProperty("order")]
        public string Order { get; set; }

        /// <summary>
        /// Trend elements are untyped: numbers load as long or double, and nested objects or arrays
        /// load as JToken.
        /// </summary>
        [JsonProperty("trend")]
        public object[] Trend { get; set; }
    }
}
