/*
 * Supplies ToJson for the route-dashboard envelope and the options its FromJson reads with. Inside
 * this namespace, Converter means the class below, not the one imported from
 * TABLEROGESTIONAUDITORIAS.
 */
namespace StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS
{
    using StoreExecution.Servicios;
    using System;
    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using StoreExecution.Models.RequestModels.TABLEROGESTIONAUDITORIAS;
 


    public static class Serialize
    {
        /// <summary>
        /// Null input gives an empty string. Any other input is written whole, nested rows
        /// included, with the settings below.
        /// </summary>
        public static string ToJson(this Request_My_Dashboard_Rutas self) =>
            self != null? JsonConvert.SerializeObject(self, Converter.Settings):
            string.Empty;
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
