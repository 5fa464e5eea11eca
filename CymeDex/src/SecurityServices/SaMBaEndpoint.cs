namespace CymeDex.SecurityServices
{
    /// <summary>
    /// Base of the service endpoints: the service host and the current token, both from
    /// AuthorizationSingleton.
    /// </summary>
    public abstract class SaMBaEndpoint
    {
        public static string Domain => AuthorizationSingleton.Instance.Domain;

        public static string AuthorizationToken => AuthorizationSingleton.Instance.AuthorizationToken;
    }
}
