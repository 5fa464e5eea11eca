/*
 * Sends authenticated requests to a web API and retries once after re-authenticating when a call
 * fails with a 401 status. Each public entry point wraps a concrete request in a callback and
 * hands it to the generic authenticate-if-necessary method. That method fetches a long token when
 * none is stored, runs the callback, and on a 401 failure fetches a new token and runs the same
 * callback again. The request methods build a fresh HTTP client per call, attach the stored token
 * and language header, block on the result, and either deserialize a JSON body or return the raw
 * body of a multipart file upload.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using MelvaBex.OnvioClientInterface.Interfaces;
using MelvaBex.OnvioClientInterface.Repositories.Interfaces;
using MelvaBex.OnvioClientInterface.Utilities;
using Newtonsoft.Json;

namespace MelvaBex.OnvioClientInterface.Repositories
{
    /// <summary>
    /// Base repository.
    /// </summary>
    public abstract class BaseRepository : IBaseRepository
    {
        /// <summary>
        /// Settings and the authentication provider are required and rejected when null; httpHelper
        /// is stored as given, and because HttpHelper has a public setter it can be swapped after
        /// construction, with each request method reading it at call time.
        /// </summary>
        protected BaseRepository(ISettingsProvider settingsProvider, IAuthenticationProvider authenticationProvider, IHttpHelper httpHelper)
        {

            if (settingsProvider == null)
            {
                throw new ArgumentNullException(nameof(settingsProvider));
            }

            if (authenticationProvider == null)
            {
                throw new ArgumentNullException(nameof(authenticationProvider));
            }

            this.SettingsProvider = settingsProvider;
            this.AuthenticationProvider = authenticationProvider;
            this.HttpHelper = httpHelper;
        }

        public IHttpHelper HttpHelper { get; set; }

        protected ISettingsProvider SettingsProvider { get; private set; }

        protected IAuthenticationProvider AuthenticationProvider { get; private set; }


        public virtual T CallWebApiAndAuthenticateIfNecessary<T>(Uri url, HttpMethod httpMethod, string jsonContent)
        {
            // Wrapping the request in a lambda lets the retry in the callback overload repeat the
            // whole request, headers included, using whatever token is stored at that moment.
            return this.CallWebApiAndAuthenticateIfNecessary(() => this.CallWebApi<T>(url, httpMethod, jsonContent));
        }

        public virtual string CallWebApiAndAuthenticateIfNecessary(Uri url, HttpMethod httpMethod, Stream sourceStream, string sourceFileName, string sourceContentType)
        {
            // The source is read once, from its current position to its end, into memory; each
            // attempt then gets its own new MemoryStream over the same bytes, because the upload
            // disposes the stream it sends and a retry needs unread data.
            var buffer = new MemoryStream();
            sourceStream.CopyTo(buffer);
            return this.CallWebApiAndAuthenticateIfNecessary(() => CallWebApi(url, httpMethod, new MemoryStream(buffer.ToArray()), sourceFileName, sourceContentType));
        }

        public virtual T CallWebApi<T>(Uri url, HttpMethod httpMethod, string jsonRequest)
        {
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                // The token is read when the request is built, so a retry after GetLongToken sends
                // the new value.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "UDSLongToken",
                    this.AuthenticationProvider.TokenStorage.LongToken);

                httpClient.DefaultRequestHeaders.Add("Accept-Language", this.SettingsProvider.LanguageHttpHeader);

                HttpResponseMessage response = null;

                // Only GET, DELETE, POST and PUT are supported; any other verb throws
                // ArgumentException before a request is sent.
                if (httpMethod == HttpMethod.Get)
                {
                    response = httpClient.GetAsync(url).Result;
                }
                else if (httpMethod == HttpMethod.Delete)
                {
                    response = httpClient.DeleteAsync(url).Result;
                }
                else if (httpMethod == HttpMethod.Post || httpMethod == HttpMethod.Put)
                {
                    using (var request = new HttpRequestMessage(httpMethod, url))
                    {
                        request.Content = new StringContent(jsonRequest, System.Text.Encoding.UTF8, "application/json");
                       
                        response = httpClient.SendAsync(request).Result;
                    }
                }
                else
                {
                    throw new ArgumentException(string.Empty, nameof(httpMethod));
                }

                // Any non-success status becomes an HttpRequestException whose message carries the
                // numeric status code, which the retry wrapper searches for "401".
                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            }
        }

        public virtual string CallWebApi(Uri url, HttpMethod httpMethod, Stream sourceStream, string sourceFileName, string sourceContentType)
        {
            // Uploads are POST only; any other verb throws before the file name is touched or
            // anything is sent.
            if (httpMethod != HttpMethod.Post)
            {
                throw new ArgumentException(string.Empty, nameof(httpMethod));
            }
            if (this.SettingsProvider.ReplaceSpecialCharacters)
            {
                // The two settings sequences are parallel: the character at index i is replaced by
                // the replacement at the same index, so the replacement sequence must be at least
                // as long. Example: with "/:" and "_-", "a/b:c" becomes "a_b-c".
                for (int i = 0; i < this.SettingsProvider.ToReplaceSpecialCharacters.Length; i++)
                {
                    char key = this.SettingsProvider.ToReplaceSpecialCharacters[i];
                    char value = this.SettingsProvider.ToReplaceSpecialCharactersReplacement[i];
                    sourceFileName = sourceFileName.Replace(key, value);
                }
            }
            // This runs after the replacements, so a replacement character that matches the
            // exclude pattern is removed too; every match is deleted, not substituted.
            if (this.SettingsProvider.UseCharacterExcludePattern)
            {
                sourceFileName = System.Text.RegularExpressions.Regex.Replace(
                    sourceFileName,
                    this.SettingsProvider.CharacterExcludePattern,
                    string.Empty);
            }
            using (var httpClient = HttpHelper.GetHttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "UDSLongToken",
                    this.AuthenticationProvider.TokenStorage.LongToken);

                httpClient.DefaultRequestHeaders.Add("Accept-Language", this.SettingsProvider.LanguageHttpHeader);

                // Disposing the multipart content at the end also disposes the stream part and
                // with it the stream passed in.
                using (var content = new MultipartFormDataContent("---------" + Guid.NewGuid().ToString()))
                {
                    var streamContent = new StreamContent(sourceStream);

                    // The file goes under form field name file[] with the cleaned file name, and
                    // its part carries the caller's content type.
                    content.Add(streamContent, "file[]", sourceFileName);
                    streamContent.Headers.Add("Content-Type", sourceContentType);
                   
                    HttpResponseMessage response = null;

                    using (var request = new HttpRequestMessage(httpMethod, url))
                    {
                        request.Content = content;

                        response = httpClient.SendAsync(request).Result;
                    }

                    response.EnsureSuccessStatusCode();

                    // Unlike the generic overload, the response body is returned as a raw string
                    // without deserialization.
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
        }

        /// <summary>
        /// Authentication happens up front only when the stored token is null, empty or whitespace;
        /// otherwise the existing token is tried first.
        /// </summary>
        public virtual T CallWebApiAndAuthenticateIfNecessary<T>(Func<T> callWebApiCallback)
        {
            // refresh token if needed and retry

            if (string.IsNullOrWhiteSpace(this.AuthenticationProvider.TokenStorage.LongToken))
            {
                // perform authentication
                this.AuthenticationProvider.GetLongToken();
            }

            // let's do it
            try
            {
                return callWebApiCallback();
            }
            catch (HttpRequestException hre)
            {
                // determines if it fails due to invalid token
                if (hre.Message.Contains("401"))
                {
                    // re-authenticate and re-try
                    this.AuthenticationProvider.GetLongToken();
                    // The second attempt runs after one re-authentication; if it also fails, its
                    // exception propagates and no further retry happens.
                    return callWebApiCallback();
                }

                // Failures whose message lacks "401", such as other status codes or connection
                // errors, are rethrown with their original stack.
                throw;
            }
            catch
            {
                throw;
            }
        }
    }
}
