/*
 * Serializes RequestLogin to JSON through a ToJson extension, using the settings held in this
 * namespace's Converter.
 */
using System;

using Newtonsoft.Json;
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.RequestLOGIN
{
    public static class Serialize
    {
        /// <summary>
        /// Returns an empty string when the request is null.
        /// </summary>
        public static string ToJson(this RequestLogin self) => self != null ? JsonConvert.SerializeObject(self, StoreExecution.Models.RequestModels.RequestLOGIN.Converter.Settings) : string.Empty;
    }

    internal static class Converter
    {
        /// <summary>
        /// Initialized once and reused for every call. Offsetless ISO dates are treated as UTC, and
        /// date parsing on read is switched off.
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
}
