/*
 * Gets, creates and updates single contacts in a company, exchanged as ContactV7Dto, with Send
 * taking the HTTP method and both ids. ClientAccessPut needs only the company and contact ids and
 * returns a ClientAccessResultV1Dto.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.OnvioClientInterface.Dtos;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface ICoreContactRepository : IBaseRepository {
        /// <summary>
        /// CA1716 is silenced because Get matches a Visual Basic keyword.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "it's ok")]
        ContactV7Dto Get(string companyId, string contactId);
        ContactV7Dto Post(string companyId, ContactV7Dto contactV7Dto);
        ContactV7Dto Put(string companyId, string contactId, ContactV7Dto contactV7Dto);
        ContactV7Dto Send(HttpMethod httpMethod, string companyId, string contactId, ContactV7Dto contactV7Dto);
        ClientAccessResultV1Dto ClientAccessPut(string companyId, string contactId);
    }
}
