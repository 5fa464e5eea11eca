/*
 * Static wrappers over the security and profiles REST endpoints; each builds its URL from Domain
 * and sends the request through a new HttpClientWrapper. CreateSession and
 * CreateSessionByAccountId post credentials or an empty body and return the long token from the
 * reply, or null when there is none. GetCurrentTokenValidity and GetSessionBindings catch every
 * exception and return null, so CurrentTokenIsValid is false on any failure. The other calls let
 * exceptions through. CreateUrlSessionToken builds its URL from AuthorizationSingleton's Domain
 * rather than the unqualified Domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Web;
using CymeDex.HelperClasses;
using CymeDex.SecurityServices.DTOs;
using MelvaBex.SambaClientInterface.Shared;

namespace CymeDex.SecurityServices
{
    public class SecurityEndpoints : SaMBaEndpoint
    {
        public static async Task<string> CreateSession(DMS.Login.interfaces.ILoginModel login)
        {
            var url = $"{Domain}/api/security/v2/sessions";

            var dto = new CreateSessionDto
            {
                Password = login.Password,
                Username = login.Username
            };

            var result = await new HttpClientWrapper().PostAsync<CreateSessionDto, SessionResponseDto>(url, dto);
            if (result == null)
                return null;
            return result.LongToken;
        }

        public static async Task<string> CreateSessionByAccountId(string linkedAccountId)
        {
            Validations.IsValidGuid(linkedAccountId);
            var url = $"{Domain}/api/security/v2/sessions/accounts/" + HttpUtility.UrlEncode(linkedAccountId);

            // The account id in the path carries the whole request; the body is only an empty
            // object.
            var result = await new HttpClientWrapper().PostAsync<EmptyEntity, SessionResponseDto>(url, new EmptyEntity());
            if (result == null)
                return null;
            
            return result.LongToken;
        }

        /// <summary>
        /// Returns the LinkedAccountId of the first account whose CompanyId equals companyId, or
        /// null when none does; the match is ordinal and case-sensitive.
        /// </summary>
        public static string GetLinkedAccountsByCompanyId(string companyId)
        {
            var url = $"{Domain}/api/profiles/v1/accounts";
            var http = new HttpClientWrapper();

            // The full account list is fetched on each call and filtered in memory.
            return
                http
                    .Get<List<AccountV1Dto>>(url)
                    .Where(x => x.CompanyId == companyId)                    
                    .FirstOrDefault()
                    ?.LinkedAccountId;
        }

        public static bool CurrentTokenIsValid()
        {
            var response = GetCurrentTokenValidity();
            // A failed request, which arrives as null, and an empty PrismGuid both count as
            // invalid.
            return response != null && !string.IsNullOrEmpty(response.PrismGuid);
        }

        public static SecurityResponse GetCurrentTokenValidity()
        {
            var url = $"{Domain}/api/security/v1/sessions";
            try
            {
                // Any exception, whether from the transport or from deserialization, becomes null.
                return new HttpClientWrapper().Get<SecurityResponse>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static SessionBindings GetSessionBindings()
        {
            try
            {
                string url = $"{Domain}/api/security/v1/session-bindings";
                return new HttpClientWrapper().Get<SessionBindings>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static async Task<string> CreateUrlSessionToken(string path, bool isStaffUser)
        {
            var endpoint = new Uri($"{AuthorizationSingleton.Instance.Domain}/api/security/v1/sso");
            // For a staff user this sends Vertical StaffApplication; otherwise it sends
            // ClientApplication.
            var vertical = isStaffUser ? "StaffApplication" : "ClientApplication";
            var dto = new SsoRequestDto
            {
                Path = path,
                Vertical = vertical
            };

            var sso =
                    await new HttpClientWrapper(new JsonMediaTypeFormatter())
                        .PostAsync<SsoRequestDto, SsoResponseDto>(endpoint.ToString(), dto);

            // No result or a blank Url gives null; otherwise the link is URL-decoded before it is
            // returned.
            if (string.IsNullOrWhiteSpace(sso?.Url))
                return null;
            else
                return HttpUtility.UrlDecode(sso.Url);
        }
    }
}
