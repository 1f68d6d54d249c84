/*
 * Models the envelope of an audit-dashboard response: counters, a result holding an auditorias
 * list, and untyped schema and message fields. FromJson checks the text with DNUtils.ValidarJson
 * and then deserializes with this namespace's Converter.Settings. Rejected text gives an empty
 * instance instead of null. Each List entry is one audit row with coordinates, a score, a date and
 * an alert count.
 */
namespace StoreExecution.Models.RequestModels.TABLEROGESTIONAUDITORIAS
{
    using System.Collections.Generic;
   
   
    using Newtonsoft.Json;
    using StoreExecution.Servicios;

    public partial class Request_My_Dashborad_Auditorias
    {
        public static Request_My_Dashborad_Auditorias FromJson(string json)
        {
            if (DNUtils.ValidarJson(json))
            {
                return JsonConvert.DeserializeObject<Request_My_Dashborad_Auditorias>(json, Converter.Settings);
            }
            // In the fallback object Counters, Result and every other property are null, so
            // reading Result.Auditorias.List still needs a guard at each level.
            return new Request_My_Dashborad_Auditorias();
        }
    }

    public partial class Request_My_Dashborad_Auditorias
    {
        /// <summary>
        /// Counters has no members, so every key inside counters is dropped on read, and a non-null
        /// Counters is written back as {}.
        /// </summary>
        [JsonProperty("counters")]
        public Counters Counters { get; set; }

        [JsonProperty("result")]
        public Result Result { get; set; }

        [JsonProperty("dataTableSchema")]
        public object DataTableSchema { get; set; }

        [JsonProperty("schema")]
        public object[] Schema { get; set; }

        [JsonProperty("resultMessage")]
        public object ResultMessage { get; set; }
    }

    public partial class Counters
    {
    }

    public partial class Result
    {
        [JsonProperty("auditorias")]
        public Auditorias Auditorias { get; set; }
    }

    public partial class Auditorias
    {
        [JsonProperty("list")]
        public List[] List { get; set; }
    }

    public partial class List
    {
        /// <summary>
        /// OlaId, Id and InterviewId are longs: a missing key gives 0 and a JSON null throws.
        /// </summary>
        [JsonProperty("olaId")]
        public long OlaId { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("thumbnail")]
        public object Thumbnail { get; set; }

        [JsonProperty("interviewId")]
        public long InterviewId { get; set; }

        /// <summary>
        /// Latitude, longitude and distance are kept as text, and a JSON number sent for them is
        /// stored as its string form.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("distance")]
        public string Distance { get; set; }

        [JsonProperty("vendedor")]
        public string Vendedor { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("tipoTienda")]
        public string TipoTienda { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// Nota is a double, so both whole and fractional scores load: 8 becomes 8.0 and 7.5 stays
        /// 7.5.
        /// </summary>
        [JsonProperty("nota")]
        public double Nota { get; set; }

        /// <summary>
        /// Fecha is parsed by the IsoDateTimeConverter in Converter.Settings, and text with no
        /// offset is read as UTC. A JSON null here throws, because DateTime is not nullable.
        /// </summary>
        [JsonProperty("fecha")]
        public System.DateTime Fecha { get; set; }

        /// <summary>
        /// Alertas is nullable, so a JSON null or a missing key leaves it null rather than 0.
        /// </summary>
        [JsonProperty("alertas")]
        public long? Alertas { get; set; }

        [JsonProperty("canal")]
        public string Canal { get; set; }
    }
}
