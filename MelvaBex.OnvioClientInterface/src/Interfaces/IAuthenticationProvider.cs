/*
 * Exposes a token storage and two calls that fetch a long token, one of them for a given linked
 * account id.
 */
namespace MelvaBex.OnvioClientInterface.Interfaces {
    public interface IAuthenticationProvider {
        ITokenStorage TokenStorage { get; }
        void GetLongToken();
        void GetLongTokenByAccountId(string linkedAccountId);
    }
}
