/*
 * Reply to both session-creation calls; only LongToken is read from it.
 */
namespace CymeDex.SecurityServices.DTOs
{
    public class SessionResponseDto
    {
        public string LongToken { get; set; }
    }
}
