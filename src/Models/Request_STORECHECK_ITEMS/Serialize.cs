/*
 * Holds ToJson for the items envelope and the serializer options its FromJson also uses, so dates
 * and metadata keys are handled the same way in both directions.
 */
namespace StoreExecution.Models.Request_STORECHECK_ITEMS
{
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using StoreExecution.Servicios;
 




    public static class Serialize
    {
        /// <summary>
        /// A null envelope returns an empty string.
        /// </summary>
        public static string ToJson(this Request_StoreCkeck_Items self) =>
            self != null ? JsonConvert.SerializeObject(self, Converter.Settings) : string.Empty;
    }

    internal static class Converter
    {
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
}
