/*
 * Maps screen-filter JSON to typed objects and back, using one set of serializer options.
 * Serialize.ToJson writes an array of RequestFiltrosXPantalla with Converter.Settings.
 * DetalleFiltros.FromJson reads a document of filters plus a grouping with the same settings, once
 * DNUtils.ValidarJson accepts the text. Each Filter can list child IDs and DependencyDetalle
 * references, each made of an ID and an object type.
 */
namespace StoreExecution.Models.RequestFILTROS_X_PANTALLA
{
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using StoreExecution.Servicios;


    public static class Serialize
    {
        /// <summary>
        /// A null array yields an empty string instead of being serialized, and an empty array is
        /// written as [].
        /// </summary>
        public static string ToJson(this RequestFiltrosXPantalla[] self) =>
            self != null? JsonConvert.SerializeObject(self, Converter.Settings):
            string.Empty;
    }

    internal static class Converter
    {
        /// <summary>
        /// With Ignore, keys such as $type, $id or $ref are not read as type or reference hints.
        /// DateParseHandling.None keeps date-like strings as strings in untyped values. Typed dates
        /// are read as ISO 8601 text, and text with no offset is taken as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }

    public partial class DetalleFiltros
    {
        [JsonProperty("filters")]
        public Filter[] Filters { get; set; }

        [JsonProperty("agrupador")]
        public Agrupador Agrupador { get; set; }

        public static DetalleFiltros FromJson(string json)
        {
            // Text that ValidarJson rejects gives null, not an empty object, so the result must be
            // null-checked before Filters or Agrupador are read.
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<DetalleFiltros>(json, Converter.Settings);
            }
            return null;
        }
    }

    public partial class Agrupador
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("objectTypeId")]
        public long ObjectTypeId { get; set; }
    }

    public partial class Filter
    {
        [JsonProperty("ID")]
        public string Id { get; set; }

        /// <summary>
        /// The long fields of Filter take 0 when their key is missing, but a JSON null in any of
        /// them makes deserialization throw.
        /// </summary>
        [JsonProperty("ObjectTypeID")]
        public long ObjectTypeId { get; set; }

        [JsonProperty("Nivel")]
        public long Nivel { get; set; }

        [JsonProperty("Order")]
        public long Order { get; set; }

        [JsonProperty("Text")]
        public string Text { get; set; }

        [JsonProperty("Default")]
        public string Default { get; set; }

        [JsonProperty("Enable")]
        public bool Enable { get; set; }

        [JsonProperty("Visible")]
        public bool Visible { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        /// <summary>
        /// The JSON key Required maps to FilterRequired, and a missing key leaves it false.
        /// </summary>
        [JsonProperty("Required")]
        public bool FilterRequired { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore leaves the key out of written JSON when the array is null,
        /// instead of writing null.
        /// </summary>
        [JsonProperty("Child", NullValueHandling = NullValueHandling.Ignore)]
        public string[] Child { get; set; }

        [JsonProperty("Dependencies", NullValueHandling = NullValueHandling.Ignore)]
        public DependencyDetalle[] Dependencies { get; set; }
    }

    public partial class DependencyDetalle
    {
        [JsonProperty("ID")]
        public string Id { get; set; }

        [JsonProperty("ObjectTypeID")]
        public long ObjectTypeId { get; set; }
    }
}
