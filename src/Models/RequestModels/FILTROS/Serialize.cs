/*
 * Supplies a ToJson extension for RequestFiltros that serializes through one shared settings
 * object kept in Converter.
 */
using System;

using Newtonsoft.Json;
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.FILTROS
{
    public static class Serialize
    {
        /// <summary>
        /// A null request yields an empty string rather than the JSON literal null.
        /// </summary>
        public static string ToJson(this RequestFiltros self) => self != null ? JsonConvert.SerializeObject(self, StoreExecution.Models.RequestModels.FILTROS.Converter.Settings) : string.Empty;
    }

    internal static class Converter
    {
        /// <summary>
        /// Offsetless ISO dates are read as UTC, and date-like text landing in untyped members
        /// stays a string.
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
