/*
 * Creates, updates and searches client records under a company. Post and Put return a ClientV3Dto,
 * and SearchByClientCodeWithPost returns one page of expanded clients for a client code. Send
 * takes the HTTP method explicitly, along with both the company and client ids.
 */
using System.Net.Http;

using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface ICoreClientV3Repository : IBaseRepository {
        ClientV3Dto Post(string companyId, ClientV3Dto clientV3Dto);
        ClientV3Dto Put(string companyId, string clientId, ClientV3Dto clientV3Dto);
        PagedItemsDto<ClientWithExpansionV3Dto> SearchByClientCodeWithPost(string companyId, string clientCode);
        ClientV3Dto Send(HttpMethod httpMethod, string companyId, string clientId, ClientV3Dto clientV3Dto);
    }
}
