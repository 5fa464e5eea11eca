/*
 * Input for creating an organization client. It differs from the individual input only by adding
 * ClientName and by its list element types; it also carries a client code, the contact's name and
 * email, address and phone lists, Kind, Identity and an update flag.
 */
using System.Collections.Generic;
using MelvaBex.CoreServices.Web.Models;

namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient
{
	public class CreateOrganizationClientModelV2
	{
		public string ClientName { get; set; }

		public string ClientCode { get; set; }

		public string ContactFirstName { get; set; }

		public string ContactLastName { get; set; }

		public string ContactEmailAddress { get; set; }

		public bool UpdateClientIfExists { get; set; }

		public IList<CreateOrganizationClientContactAddressModelV1> ContactAddresses { get; set; }

		public IList<CreateOrganizationClientContactPhoneModelV1> ContactPhones { get; set; }

		public string Kind { get; set; }

		public string Identity { get; set; }
    }
}
