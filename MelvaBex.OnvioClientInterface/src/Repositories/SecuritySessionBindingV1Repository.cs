namespace MelvaBex.OnvioClientInterface.Repositories
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;

    using IBaseRepository = Interfaces.IBaseRepository;

    /// <summary>
    /// class for getting Security Session Binding with regards to V1
    /// </summary>
    public class SecuritySessionBindingV1Repository : BaseRepository, ISecuritySessionBindingV1Repository 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecuritySessionBindingV1Repository"/> class.
        /// </summary>
        /// <param name="settingsProvider">
        /// The settings provider.
        /// </param>
        /// <param name="authenticationProvider">
        /// The authentication provider.
        /// </param>
        /// <param name="httpHelper">
        /// The HTTP helper.
        /// </param>
        public SecuritySessionBindingV1Repository(
            ISettingsProvider settingsProvider,
            IAuthenticationProvider authenticationProvider,
            IHttpHelper httpHelper) : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Gets project session binding data transmit object.
        /// </summary>
        /// <returns>Project session binding data transmit object.</returns>
        public SessionBindingsV1Dto Get()
        {
            // The call takes no parameters, so every call asks the same address, built from the
            // root URL setting, for the current bindings.
            Uri url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.OnvioRootUrl, OnvioServiceUrl.SessionBindingV1Get, new Dictionary<string, string>());

            // A GET sends no body, so null is passed. Signing in again when needed is left to the
            // base call, as in the other repositories.
            return CallWebApiAndAuthenticateIfNecessary<SessionBindingsV1Dto>(url, HttpMethod.Get, null);
        }
    }
}
