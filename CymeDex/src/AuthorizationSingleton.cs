using System;
using System.Threading.Tasks;
using CymeDex.DMS.Login;
using CymeDex.DMS.Login.interfaces;
using CymeDex.Properties;
using CymeDex.SecurityServices;
using CymeDex.SecurityServices.DTOs;
using DMSEndpoint.HelperClasses;
using CymeDex.DMS;


namespace CymeDex
{
    public class AuthorizationSingleton
    {

        #region Singleton Instance


        private static AuthorizationSingleton _instance;

        public string CompanyId { get; set; }

        public static AuthorizationSingleton Instance
            => _instance
                ?? (_instance = new AuthorizationSingleton());
        #endregion
        #region Fields - This is for the samba

        private string _domain;
        #endregion


        #region Fields - Authorization

        private string _authorizationToken;
        private const string _authCookieKey = "UDSLongToken";

        #endregion

        private RegistryChangeWatcher _registryWatcher;

        #region Properties - This is for the samba

        public string Domain
        {
            get
            {

                // An empty value, including one assigned through the setter, reloads the value
                // from SambaServer in app settings.
                if (string.IsNullOrEmpty(_domain))
                {
                    _domain = System.Configuration.ConfigurationManager.AppSettings["SambaServer"] ?? "http://ci.fileserver.example";
                }
                return _domain;
            }
            set => _domain = value;
        }



        #endregion


        #region Properties - Authorization

        public string AuthorizationToken
        {
            // Read lazily from the registry. While no token is stored, every access reads the
            // registry again.
            get => _authorizationToken ?? (_authorizationToken = RegistryAccessor.ReadFromRegistry(_authCookieKey));
            private set
            {
                // only set and save if something actually changed
                lock (RegistryAccessor.Sync)
                if (value != _authorizationToken)
                {

                    LogDMS.Instance.WriteWithMethodName("AuthorizationSingleton.cs AuthorizationToken - WriteToRegistry", "AuthorizationToken");
                    _authorizationToken = value;

                    // A blank token deletes the registry value instead of storing whitespace.
                    if (string.IsNullOrWhiteSpace(_authorizationToken))
                    {
                        RegistryAccessor.RemoveFromRegistry(_authCookieKey);
                    }
                    else
                    {
                        RegistryAccessor.WriteToRegistry(_authCookieKey, AuthorizationToken);
                    }

                }
            }
        }






        /// <summary>
        /// Updates the field directly rather than through the setter, so a change made by another
        /// process is never written back to the registry. Changed fires only when the stored value
        /// differs from the cached one. The value is read and taken under the lock the setter
        /// writes under, so the notice of an older write cannot replace a newer token; Changed is
        /// raised outside it, as its handlers wait on the UI thread.
        /// </summary>
        private void _registryWatcher_Changed(object sender, RegistryChangeEventArgs e)
        {
            lock (RegistryAccessor.Sync)
            {
                var newAuthToken = RegistryAccessor.ReadFromRegistry(_authCookieKey);
                if (_authorizationToken == newAuthToken)
                    return;
                _authorizationToken = newAuthToken;
            }
            Changed?.Invoke(this, null);
        }

        /// <summary>
        /// Creates a session token based on the user login data
        /// </summary>
        public async Task CreateToken(ILoginModel login)
        {

            try
            {

                LogDMS.Instance.WriteWithMethodName("AuthorizationSingleton.cs CreateToken(ILoginModel login)", "CreateToken");

                // Credentials are saved only after every session call succeeds. Any failure skips
                // saving and clears the token.
                AuthorizationToken = await SecurityEndpoints.CreateSession(login);

                // multi company creating Authtoken
                if (CompanyId != null)
                {
                    // With a CompanyId set, the linked company session replaces the token from the
                    // first login.
                    AuthorizationToken = await SecurityEndpoints.CreateSessionByAccountId(SecurityEndpoints.GetLinkedAccountsByCompanyId(CompanyId));
                }

                // This writes the Username, Password, and any other information that is supplied from the LoginModel
                login.SaveToRegistry();

            }
            catch (Exception e)
            {
                LogDMS.Instance.WriteWithMethodName($"Exception occurred while CreateToken:\n\n{e.Message}", "CreateToken");
                // Setting null also removes the token from the registry before the exception is
                // wrapped and rethrown.
                AuthorizationToken = null;
                throw new Exception(Resources.CreateSeassionException, e);
            }

        }

        public void DeleteToken()
        {
            var login = LoginModel.CreateFromRegistry();
            // Clearing the stored password stops IsTokenValid from logging in again. The username
            // stays saved.
            if (login.Password != null)
            {
                login.Password = null;
                login.SaveToRegistry();
            }
            AuthorizationToken = null;
           
        }
        #endregion

        public string UserId { get; private set; }

        #region Authorize Using Session Or Login Data
        public async Task<bool> IsTokenValid()
        {

            LogDMS.Instance.WriteWithMethodName("AuthorizationSingleton.cs IsTokenValid()", "IsTokenValid");

            SecurityResponse response = null;

            // first use the current AuthtorizationToken, if any, to look up the token in web API
            if (!string.IsNullOrWhiteSpace(AuthorizationToken))
            {
                response = SecurityEndpoints.GetCurrentTokenValidity();
            }

            // If no AuthtorizationToken, or token does not lead to valid user
            if (response == null || string.IsNullOrWhiteSpace(response.PrismGuid))
            {
                // Drops the rejected token, and its registry value, before trying saved
                // credentials.
                AuthorizationToken = null;

                var login = LoginModel.CreateFromRegistry();

                // do we have stored username and password
                if (!string.IsNullOrWhiteSpace(login.Username) && !string.IsNullOrWhiteSpace(login.Password))
                {
                    // this creates and stores a new AuthorizationToken
                    await CreateToken(login);

                    if (!string.IsNullOrWhiteSpace(AuthorizationToken))
                    {
                        response = SecurityEndpoints.GetCurrentTokenValidity();
                    }
                }
            }

            // UserId is null unless the service returned a non-blank PrismGuid.
            UserId = (response != null && !string.IsNullOrWhiteSpace(response.PrismGuid)) ? response.PrismGuid : null;

            // if we have a valid UserId we can open files
            return (!string.IsNullOrWhiteSpace(UserId));

        }

        /// <summary>
        /// Sets only the in-memory token: nothing is written to the registry and Changed is not
        /// raised.
        /// </summary>
        public void OverrideToken(string token)
        {
            _authorizationToken = token;
                      
        }

        #endregion

        #region Notify changes
        public event EventHandler Changed;

        /// <summary>
        /// Private, so the only instance comes from Instance. The watcher starts on first access
        /// and watches the root key under HKEY_CURRENT_USER.
        /// </summary>
        private AuthorizationSingleton()
        {
            _registryWatcher = new RegistryChangeWatcher(RegistryChangeWatcher.RootHKey.HKeyCurrentUser, RegistryAccessor.RootRegistryKey);
            _registryWatcher.Changed += _registryWatcher_Changed;
            _registryWatcher.Start();
        }
        #endregion
    }
}
