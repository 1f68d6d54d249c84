/*
 * Adds a ToJson extension that writes a DetalleFiltros with the options of Converter.Settings in
 * this namespace.
 */
namespace StoreExecution.Models.RequestFILTROS_X_PANTALLA
{
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using StoreExecution.Servicios;


    public static class SerializeDetalle
    {
        /// <summary>
        /// A null DetalleFiltros goes straight to SerializeObject, which writes the text null
        /// rather than an empty string.
        /// </summary>
        public static string ToJson(this DetalleFiltros self) =>
            JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class ConverterDetalle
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
