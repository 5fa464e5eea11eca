/*
 * SSO request body: Vertical is StaffApplication or ClientApplication, and Path is the target
 * path.
 */
namespace CymeDex.SecurityServices.DTOs
{
    internal class SsoRequestDto
    {
        public string Vertical { get; set; }
        public string Path { get; set; }
    }
}
