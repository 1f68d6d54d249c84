/*
 * Maps one JSON list entry of id, names, a double value, color, order and trend onto properties.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace StoreExecution.Models.RequestModels.MY_DASHBORD_NOTAS
{
    public partial class List
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("order")]
        public string Order { get; set; }

        /// <summary>
        /// Left as an untyped object array, so each element keeps whatever JSON shape it had and
        /// must be cast before use.
        /// </summary>
        [JsonProperty("trend")]
        public object[] Trend { get; set; }
    }
}
