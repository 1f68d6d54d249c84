/*
 * Gives RequestNotasGlobales a ToJson extension and holds the settings that FromJson also passes,
 * keeping both directions consistent.
 */
using System;

using Newtonsoft.Json;
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.NG
{
    public static class Serialize
    {
        /// <summary>
        /// A null instance becomes an empty string.
        /// </summary>
        public static string ToJson(this RequestNotasGlobales self) => self != null ? JsonConvert.SerializeObject(self, StoreExecution.Models.RequestModels.NG.Converter.Settings) : string.Empty;
    }

    internal static class Converter
    {
        /// <summary>
        /// Built once and shared. Metadata keys get no special handling, and offsetless dates are
        /// read as UTC.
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
