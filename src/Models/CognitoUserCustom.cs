/*
 * Holds a user's app-side profile fields (ids, admin and active flags, setting text, photo URL)
 * alongside the Cognito SDK's UserType record for the same user.
 */
using Amazon.CognitoIdentityProvider.Model;

namespace StoreExecution.Models
{
    public class CognitoUserCustom
    {
        #region user info
        
        public int userId { get; set; }
        public string cognitoId { get; set; }
        
        /// <summary>
        /// Nullable so that an unknown value stays distinct from false.
        /// </summary>
        public bool? isAdmin { get; set; }

        public string setting { get; set; }

        public bool? isActive { get; set; }

        public string photoUrl { get; set; }      

        #endregion

        #region cognito sdk
        
        public UserType userType { get; set; }

        #endregion
    }
}
