namespace MelvaBex.OnvioClientInterface.Repositories
{
    using MelvaBex.OnvioClientInterface.Dtos;
    using MelvaBex.OnvioClientInterface.Enumerations;
    using MelvaBex.OnvioClientInterface.Interfaces;
    using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
    using MelvaBex.OnvioClientInterface.Utilities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;

    using IBaseRepository = Interfaces.IBaseRepository;

    /// <summary>
    /// Profiles registration repository class.
    /// </summary>
    public class ProfilesRegistrationV1Repository : BaseRepository, IProfilesRegistrationV1Repository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilesRegistrationV1Repository"/> class.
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
        public ProfilesRegistrationV1Repository(
            ISettingsProvider settingsProvider,
            IAuthenticationProvider authenticationProvider,
            IHttpHelper httpHelper) : base(settingsProvider, authenticationProvider, httpHelper)
        {
        }

        /// <summary>
        /// Posts the user registration data transmit object.
        /// </summary>
        /// <param name="userRegistrationDto">User registration data transmit object.</param>
        /// <returns>User registration data transmit object.</returns>
        /// <exception cref="ArgumentNullException">
        /// userRegistrationDto can not be null
        /// </exception>
        public UserRegistrationDto Post(UserRegistrationDto userRegistrationDto)
        {
            // Only null is rejected, and the registration's fields go to the service unchecked.
            if (userRegistrationDto == null)
            {
                throw new ArgumentNullException("userRegistrationDto");
            }

            // The root URL is read from settings on every call rather than stored in the
            // repository.
            Uri url = UrlBuilder.GetUrlFromAttribute(SettingsProvider.OnvioRootUrl, OnvioServiceUrl.RegistrationV1Post, new Dictionary<string, string>());

            // Only the JSON text of the argument is passed on, so the argument object is not
            // changed. The service's reply is read into a separate UserRegistrationDto of the same
            // type.
            return CallWebApiAndAuthenticateIfNecessary<UserRegistrationDto>(url, HttpMethod.Post, JsonConvert.SerializeObject(userRegistrationDto));
        }
    }
}
