/*
 * Adds ToJson to RequestNotificacion and defines the settings shared with its FromJson.
 */
using System;

using Newtonsoft.Json;
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.NOTIFICACION
{
    public static class Serialize
    {
        /// <summary>
        /// Null input returns an empty string, not the text null.
        /// </summary>
        public static string ToJson(this RequestNotificacion self) => self != null ? JsonConvert.SerializeObject(self, StoreExecution.Models.RequestModels.NOTIFICACION.Converter.Settings) : string.Empty;
    }

    internal static class Converter
    {
        /// <summary>
        /// A single static instance. Metadata properties get no special handling, dates without an
        /// offset are treated as UTC, and date strings are not auto-parsed.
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
