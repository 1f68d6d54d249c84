/*
 * Login payload: a user object plus roles, studies and clients, each a list of loosely typed
 * dictionaries. No collection is created here, so any of them may be null.
 */
using System.Collections.Generic;

namespace StoreExecution.Models
{
    public class LoginInfo
    {
        public CognitoUserCustom user { get; set; }
        public List<Dictionary<string, object>> roles { get; set; }
        public List<Dictionary<string, object>> studies { get; set; }
        public List<Dictionary<string, object>> clients { get; set; }
    }
}
