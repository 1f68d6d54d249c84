/*
 * Maps a user record to typed fields: Name/Value attribute pairs, an enabled flag, MFA options,
 * creation and modification timestamps, a username and a status. FromJson deserializes with the
 * Converter settings of Request_STORECHECK_ALERTAS, whose options match this namespace's own. It
 * returns an empty instance when DNUtils.ValidarJson rejects the text.
 */
namespace StoreExecution.Models.Request_DATOSUSUARIO
{
    using Newtonsoft.Json;
    using StoreExecution.Models.Request_STORECHECK_ALERTAS;
    using StoreExecution.Servicios;

   

    public partial class Request_DatosUsuario
    {
        public static Request_DatosUsuario FromJson(string json) {
            if (DNUtils.ValidarJson(json))
            {
                // The namespace must be spelled out to reach the Request_STORECHECK_ALERTAS
                // Converter, because a bare Converter resolves to this namespace's own class.
                return JsonConvert.DeserializeObject<Request_DatosUsuario>(json, StoreExecution.Models.Request_STORECHECK_ALERTAS.Converter.Settings);
            }
            return new Request_DatosUsuario();
        }
    }

    public partial class Request_DatosUsuario
    {
        [JsonProperty("Attributes")]
        public Attribute[] Attributes { get; set; }

        [JsonProperty("Enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("MFAOptions")]
        public object[] MfaOptions { get; set; }

        /// <summary>
        /// DateTimeOffset keeps any offset given in the text, and the converter's AssumeUniversal
        /// style reads text with no offset as UTC. A JSON null throws, because the type is not
        /// nullable.
        /// </summary>
        [JsonProperty("UserCreateDate")]
        public System.DateTimeOffset UserCreateDate { get; set; }

        [JsonProperty("UserLastModifiedDate")]
        public System.DateTimeOffset UserLastModifiedDate { get; set; }

        [JsonProperty("Username")]
        public string Username { get; set; }

        /// <summary>
        /// UserStatus is an object carrying a Value string, not a bare string, so a plain JSON
        /// string in this position cannot be deserialized into it.
        /// </summary>
        [JsonProperty("UserStatus")]
        public UserStatus UserStatus { get; set; }
    }

    public partial class Attribute
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Value")]
        public string Value { get; set; }
    }

    public partial class UserStatus
    {
        [JsonProperty("Value")]
        public string Value { get; set; }
    }
}
