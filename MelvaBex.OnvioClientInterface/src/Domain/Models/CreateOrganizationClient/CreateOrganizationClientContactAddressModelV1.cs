/*
 * Carries one address for an organization client. It has the same fields as the individual-client
 * address model: plain strings and a primary flag, with no behaviour of its own.
 */
using MelvaBex.Bcl.Core.Utilities;
using MelvaBex.OnvioClientInterface.Attributes;
using MelvaBex.OnvioClientInterface.Enumerations;

namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateOrganizationClient
{
	public class CreateOrganizationClientContactAddressModelV1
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
