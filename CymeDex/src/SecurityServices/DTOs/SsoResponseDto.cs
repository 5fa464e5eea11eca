/*
 * SSO reply whose Url CreateUrlSessionToken URL-decodes, returning null when it is blank.
 */
namespace CymeDex.SecurityServices.DTOs
{
    public class SsoResponseDto
    {
        public string Url { get; set; }
    }
}
