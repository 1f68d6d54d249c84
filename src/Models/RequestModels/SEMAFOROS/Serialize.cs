/*
 * Provides ToJson for RequestSemaforos and the settings that FromJson shares.
 */
using System;

using Newtonsoft.Json;
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.SEMAFOROS
{
    public static class Serialize
    {
        /// <summary>
        /// Has no null check, so a null instance serializes to the text null rather than an empty
        /// string.
        /// </summary>
        public static string ToJson(this RequestSemaforos self) => JsonConvert.SerializeObject(self, StoreExecution.Models.RequestModels.SEMAFOROS.Converter.Settings);
    }   

    internal static class Converter
    {
        /// <summary>
        /// Static and reused. Offsetless ISO dates are read as UTC.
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
