/*
 * Models a route-dashboard response with the same envelope shape as the audit dashboard, except
 * that Result carries a rutas list. FromJson deserializes with this namespace's Converter once
 * DNUtils.ValidarJson accepts the text, and returns an empty instance otherwise.
 */
namespace StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS
{
    using System.Collections.Generic;

   
   
    using Newtonsoft.Json;
    using StoreExecution.Models.RequestModels.TABLEROGESTIONAUDITORIAS;
    using StoreExecution.Servicios;


    public partial class Request_My_Dashboard_Rutas
    {
        public static Request_My_Dashboard_Rutas FromJson(string json) {
            if (DNUtils.ValidarJson(json))
            {
                // The full name fixes the choice on this namespace's Converter, because
                // TABLEROGESTIONAUDITORIAS, imported above, also declares a Converter.
                return JsonConvert.DeserializeObject<Request_My_Dashboard_Rutas>(json, StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS.Converter.Settings);
            }
            return new Request_My_Dashboard_Rutas();
        }
    }

    public partial class Request_My_Dashboard_Rutas
    {
        /// <summary>
        /// Counters and Result resolve to the classes declared below in this namespace, which take
        /// precedence over the same names imported from TABLEROGESTIONAUDITORIAS.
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
        [JsonProperty("rutas")]
        public Rutas Rutas { get; set; }
    }

    public partial class Rutas
    {
        [JsonProperty("list")]
        public List[] List { get; set; }
    }
}
