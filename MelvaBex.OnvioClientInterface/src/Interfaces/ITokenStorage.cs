/*
 * Holds one long token string that can be read and replaced.
 */
namespace MelvaBex.OnvioClientInterface.Interfaces {
    public interface ITokenStorage {
        string LongToken { get; set; }
    }
}
