using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace StoreExecution.Models.RequestModels.RequestLOGIN
{  
    public partial class RequestLogin
    {   
        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("roles")]
        public Role[] Roles { get; set; }

        [JsonProperty("clients")]
        public Client[] Clients { get; set; }

        /// <summary>
        /// When ValidarJson rejects the text, an empty instance comes back with User, Roles and
        /// Clients all null, so check them before use.
        /// </summary>
        public static RequestLogin FromJson(string json)
        {
            if (StoreExecution.Servicios.DNUtils.ValidarJson(json))
                return JsonConvert.DeserializeObject<RequestLogin>(json, Converter.Settings);
            else
                return new RequestLogin();
        }
    }

    public partial class Client
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("settings")]
        public object Settings { get; set; }

        /// <summary>
        /// Null when the key is absent; an empty array only when the JSON sends one.
        /// </summary>
        [JsonProperty("study")]
        public Study[] Study { get; set; }
    }

    public partial class Study
    {
        [JsonProperty("studyId")]
        public long StudyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("studyTypeId")]
        public long StudyTypeId { get; set; }

        [JsonProperty("setting")]
        public string Setting { get; set; }

        /// <summary>
        /// A missing key leaves Active false, the bool default.
        /// </summary>
        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("clientId")]
        public long ClientId { get; set; }

        [JsonProperty("studyType")]
        public object StudyType { get; set; }

        [JsonProperty("endpoints")]
        public Endpoint[] Endpoints { get; set; }

        [JsonProperty("role")]
        public object[] Role { get; set; }

        [JsonProperty("studyMeta")]
        public object[] StudyMeta { get; set; }
    }

    public partial class User
    {
        [JsonProperty("userId")]
        public long UserId { get; set; }

        [JsonProperty("cognitoId")]
        public string CognitoId { get; set; }

        /// <summary>
        /// Left as object so any JSON token, including null, deserializes without error; cast
        /// before use.
        /// </summary>
        [JsonProperty("isAdmin")]
        public object IsAdmin { get; set; }

        [JsonProperty("setting")]
        public string Setting { get; set; }

        /// <summary>
        /// A missing key deserializes as false.
        /// </summary>
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        [JsonProperty("photoUrl")]
        public string PhotoUrl { get; set; }
    }
}
