/*
 * Process-wide singleton holding a user's e-mail and password, a settable flag for whether
 * credentials are set, and a dictionary of token storage keyed by string. The private constructor
 * forces every caller through Instance, and the dictionary is static, so every reader of UserToken
 * gets the same map.
 */
using System.Collections.Generic;

namespace MelvaBex.SambaClientInterface
{
    public sealed class SambaCredentials
    {
        private SambaCredentials()
        {
        }
        static readonly SambaCredentials instance = new SambaCredentials();
        public static SambaCredentials Instance { get { return instance; } }
        public string UserEmail { get; set; }
        public string UserPass { get; set; }
        public Dictionary<string, SambaTokenStorage> UserToken { get { return userTokens; } }
        private static Dictionary<string, SambaTokenStorage> userTokens = new Dictionary<string, SambaTokenStorage>();
        public bool AreCredentialsSet { get; set; }
    }
}
