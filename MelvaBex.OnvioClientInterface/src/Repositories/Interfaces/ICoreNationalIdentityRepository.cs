/*
 * Reads and writes a contact's national identities: Get returns all of them as a list, and Put
 * writes the one named by kind. The interface does not extend IBaseRepository, so it has no
 * HttpHelper property.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MelvaBex.CoreServices.Web.Models;

namespace MelvaBex.OnvioClientInterface.Repositories.Interfaces {
    public interface ICoreNationalIdentityRepository {
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "it's ok")]
        IList<NationalIdentityV1Dto> Get(string companyId, string contactId);
        NationalIdentityV1Dto Put(string companyId, string contactId, string kind, NationalIdentityV1Dto nationalIdentityV1Dto);
    }
}
