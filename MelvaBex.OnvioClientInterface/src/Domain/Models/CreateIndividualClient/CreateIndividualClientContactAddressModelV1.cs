/*
 * Carries one address for an individual client as plain strings plus a primary flag. Nothing here
 * validates or converts the values, so address type, state and country arrive as free text.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient
{
	public class CreateIndividualClientContactAddressModelV1
    {
		public string AddressType { get; set; }

		public string AddressLine1 { get; set; }

		public string AddressLine2 { get; set; }

		public string AddressLine3 { get; set; }

		public string AddressLine4 { get; set; }

		public string City { get; set; }

		public string StateProvince { get; set; }

		public string PostalCode { get; set; }

		public string Country { get; set; }

		public bool IsPrimary { get; set; }
	}
}
