/*
 * Collects the results of one individual-client Execute call: the contact and client wrapped in
 * OperationData, plus the phone, address, email and national identity DTOs and a company id.
 */
using MelvaBex.CoreServices.Web.Models;

namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient
{
	public class CreateIndividualClientStateV2
	{
		public OperationData<ContactV7Dto> MainContact { get; set; }
		public OperationData<ClientV3Dto> Client { get; set; }
		public ContactPhoneV1Dto PhoneNumber { get; set; }
        public ContactAddressV3Dto ContactAddress { get; set; }
        public ContactEmailV2Dto ContactEmail { get; set; }
        public string CompanyId { get; set; }
        public NationalIdentityV1Dto NationalIdentity { get; set; }
    }
}
