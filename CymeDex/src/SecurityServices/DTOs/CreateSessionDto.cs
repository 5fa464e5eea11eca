/*
 * Request body that CreateSession posts with the user's credentials to open a session.
 */
namespace CymeDex.SecurityServices.DTOs
{
    public class CreateSessionDto
    {
        [Newtonsoft.Json.JsonProperty]
        public string Password { get; set; }
        public string Username { get; set; }
    }
}
