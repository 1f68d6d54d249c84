/*
 * SQLite row for the signed-in user: Cognito id, name, email, photo bytes, and token strings with
 * their expiration time kept as text.
 */
using System;
using SQLite;

namespace StoreExecution.Models
{
    [Table("TB_Usuario")]
    public class TB_Usuario
    {
        [PrimaryKey, AutoIncrement]
        public int UsuarioId { get; set; }
        public string CognitoId { get; set; }
        public string Usu_Nombre { get; set; }
        public string Usu_Correo { get; set; }
        /// <summary>
        /// The photo is stored as a blob inside the row.
        /// </summary>
        public Byte[] Usu_Foto { get; set; }
        public string AccessToken { get; set; }
        public string ExpirationTime { get; set; }
        public string idToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
