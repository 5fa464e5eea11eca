/*
 * Reads and writes the relationships of one contact within a company, using V4 relationship DTOs
 * throughout. GetAll returns a page of expanded relationships, SearchContactRelationshipSide
 * returns a page of relationship sides, and Post and Put return a single relationship. Send takes
 * the HTTP method plus the relationship id that Put needs and Post does not.
 */
using System.Net.Http;
using MelvaBex.CoreServices.Web.Models;
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface ICoreContactRelationshipV3Repository : IBaseRepository {
        PagedItemsDto<ContactRelationshipExpansionV4Dto> GetAll(string companyId, string contactId);
        PagedItemsDto<ContactRelationshipSideV1Dto> SearchContactRelationshipSide(string companyId, string contactId);
        ContactRelationshipExpansionV4Dto Post(string companyId, string contactId, ContactRelationshipExpansionV4Dto contactRelationshipV4Dto);
        ContactRelationshipExpansionV4Dto Put(string companyId, string contactId, string contactRelationshipId, ContactRelationshipExpansionV4Dto contactRelationshipV4Dto);
        ContactRelationshipExpansionV4Dto Send(HttpMethod httpMethod, string companyId, string contactId, string contactRelationshipId, ContactRelationshipExpansionV4Dto contactRelationshipV4Dto);
    }
}
