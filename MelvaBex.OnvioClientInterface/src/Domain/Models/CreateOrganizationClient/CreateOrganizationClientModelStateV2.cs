/*
 * Holds the working data of one organization-client Execute call. It has every member of the
 * individual state plus a contact relationship and a related contact, both wrapped in
 * OperationData. OnvioDms passes a new instance on every call.
 */
using MelvaBex.CoreServices.Web.Models;

namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient
{
	public class CreateOrganizationClientModelStateV2
	{
		public OperationData<ContactV7Dto> MainContact { get; set; }
		public OperationData<ClientV3Dto> Client { get; set; }
		public OperationData<ContactRelationshipExpansionV4Dto> ContactRelationship { get; set; }
		public OperationData<ContactV7Dto> RelatedContact { get; set; }
		public ContactPhoneV1Dto PhoneNumber { get; set; }
		public ContactAddressV3Dto ContactAddress { get; set; }
		public ContactEmailV2Dto ContactEmail { get; set; }
		public string CompanyId { get; set; }
		public NationalIdentityV1Dto NationalIdentity { get; set; }
	}
}
