/*
 * Session details returned by GET /api/security/v1/sessions. CurrentTokenIsValid reads only
 * PrismGuid and treats a non-empty value as a valid token. Every date-time here is kept as an
 * unparsed string.
 */
namespace CymeDex.SecurityServices.DTOs
{
    public class SecurityResponse
    {
        public string SessionId { get; set; }
        public string PrismGuid { get; set; }
        public string Site { get; set; }
        public string Status { get; set; }
        public string ExpiresReason { get; set; }
        public string OrphanExpiresDateTime { get; set; }
        public string SessionExpiresDateTime { get; set; }
        public string ProductName { get; set; }
        public string SeamlessAuthenticationToken { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string LongToken { get; set; }
        public string IpAddress { get; set; }
        public string ProductView { get; set; }
        public string SessionSource { get; set; }
        public string CreatedDateTime { get; set; }
    }
}
