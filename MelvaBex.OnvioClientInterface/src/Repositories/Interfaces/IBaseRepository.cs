/*
 * Gives each repository built on it a settable helper that supplies an HttpClient.
 */
using MelvaBex.OnvioClientInterface.Utilities;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface IBaseRepository {
        IHttpHelper HttpHelper { get; set; }
    }
}
