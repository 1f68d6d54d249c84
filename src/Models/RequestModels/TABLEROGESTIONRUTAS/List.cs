/*
 * Maps one JSON row onto properties: ids, a ruta number, Agrupador and nombre strings, a double
 * nota, alertas, pdv and color.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.TABLEROGESTIONRUTAS
{
    public partial class List
    {
        [JsonProperty("olaid")]
        public long Olaid { get; set; }       

        [JsonProperty("objectTyeID")]
        public long ObjectTyeId { get; set; }

        [JsonProperty("ruta")]
        public long Ruta { get; set; }

        [JsonProperty("Agrupador")]
        public string Agrupador { get; set; }

        [JsonProperty("nombre")]
        public string Nombre { get; set; }

        [JsonProperty("nota")]
        public double Nota { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or an absent key leaves it null. A JSON null for any of the
        /// other long fields makes deserialization fail.
        /// </summary>
        [JsonProperty("alertas")]
        public long? Alertas { get; set; }

        [JsonProperty("pdv")]
        public long Pdv { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }
    }
}
