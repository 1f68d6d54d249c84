/*
 * Maps one list entry onto properties: names, a double value, color, range bounds, size fields and
 * a typed trend series.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace StoreExecution.Models.RequestModels.NG
{
    public partial class List
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Keeps the lowercase name fullName, matching its JSON key exactly.
        /// </summary>
        [JsonProperty("fullName")]
        public string fullName { get; set; }

        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// These range, Ancho, Alto and size fields are strings, so any numeric use needs parsing
        /// first.
        /// </summary>
        [JsonProperty("Rango_ini")]
        public string Rango_ini { get; set; }

        [JsonProperty("Rango_fin")]
        public string Rango_fin { get; set; }

        [JsonProperty("Ancho")]
        public string Ancho { get; set; }

        [JsonProperty("Alto")]
        public string Alto { get; set; }

        [JsonProperty("SizeValue")]
        public string SizeValue { get; set; }

        [JsonProperty("SizeName")]
        public string SizeName { get; set; }

        /// <summary>
        /// Each trend element binds to the typed Trend class.
        /// </summary>
        [JsonProperty("trend")]
        public Trend[] Trend { get; set; }
    }
}
