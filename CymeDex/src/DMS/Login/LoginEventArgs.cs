/*
 * Event data for login outcomes; LoginViewModel fills UserId only when a login succeeds and passes
 * null args on failure.
 */
using System;

namespace CymeDex.DMS.Login
{
    public class LoginEventArgs : EventArgs
    {
        public string UserId { get; set; }
    }
}
