/*
 * Reads an array of screen-filter records from JSON with the Converter.Settings options of this
 * namespace. Untyped fields keep whatever JSON shape arrives, and Serialize.ToJson writes the
 * array back with the same options.
 */
namespace StoreExecution.Models.RequestFILTROS_X_PANTALLA
{
    using Newtonsoft.Json;
    using StoreExecution.Servicios;



    public partial class RequestFiltrosXPantalla
    {
        public static RequestFiltrosXPantalla[] FromJson(string json)
        {
            // Rejected text returns null, not an empty array, so code that loops over the result
            // must check for null first.
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<RequestFiltrosXPantalla[]>(json, Converter.Settings);
            }
            return null;
        }
    }

    public partial class RequestFiltrosXPantalla
    {
        /// <summary>
        /// Id, StudyId, CreatedByUserId and Orden are non-nullable longs, so a JSON null in any of
        /// them throws during deserialization.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("studyId")]
        public long StudyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Object-typed properties hold JSON primitives as CLR values, so a number becomes a long
        /// or a double. Objects and arrays arrive as JToken trees. Date-like strings stay strings
        /// because DateParseHandling is None.
        /// </summary>
        [JsonProperty("text")]
        public object Text { get; set; }

        [JsonProperty("description")]
        public object Description { get; set; }

        [JsonProperty("typeId")]
        public object TypeId { get; set; }

        [JsonProperty("accessTypeId")]
        public object AccessTypeId { get; set; }

        [JsonProperty("createdByUserId")]
        public long CreatedByUserId { get; set; }

        [JsonProperty("createOnDate")]
        public object CreateOnDate { get; set; }

        [JsonProperty("modifiedByUserId")]
        public object ModifiedByUserId { get; set; }

        [JsonProperty("modifiedByOnDate")]
        public object ModifiedByOnDate { get; set; }

        [JsonProperty("layoutId")]
        public object LayoutId { get; set; }

        [JsonProperty("setting")]
        public string Setting { get; set; }

        [JsonProperty("link")]
        public object Link { get; set; }

        [JsonProperty("status")]
        public object Status { get; set; }

        [JsonProperty("orden")]
        public long Orden { get; set; }

        [JsonProperty("study")]
        public object Study { get; set; }
    }
}
