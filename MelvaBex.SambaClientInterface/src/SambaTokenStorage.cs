/*
 * Implements ITokenStorage with a single settable long-token string.
 */
using MelvaBex.OnvioClientInterface.Interfaces;

namespace MelvaBex.SambaClientInterface
{
    public class SambaTokenStorage : ITokenStorage
    {
        public string LongToken { get; set; }
    }
}
