/*
 * Input for creating an individual client: a client code, the contact's name and email, address
 * and phone lists, Kind and Identity strings, and an UpdateClientIfExists flag.
 */
using System.Collections.Generic;

namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient
{
	public class CreateIndividualClientModelV2
    {
		public string ClientCode { get; set; }

		public string ContactFirstName { get; set; }

		public string ContactLastName { get; set; }

		public string ContactEmailAddress { get; set; }

		public bool UpdateClientIfExists { get; set; }

		public IList<CreateIndividualClientContactAddressModelV1> ContactAddresses { get; set; }

		public IList<CreateIndividualClientContactPhoneModelV1> ContactPhones { get; set; }

		public string Kind { get; set; }

		public string Identity { get; set; }
    }
}
