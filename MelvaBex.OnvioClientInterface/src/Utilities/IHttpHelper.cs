/*
 * Offers one factory method returning an HttpClient, which IBaseRepository exposes through
 * HttpHelper.
 */
using System.Net.Http;

namespace MelvaBex.OnvioClientInterface.Utilities {
    public interface IHttpHelper {
        HttpClient GetHttpClient();
    }
}
