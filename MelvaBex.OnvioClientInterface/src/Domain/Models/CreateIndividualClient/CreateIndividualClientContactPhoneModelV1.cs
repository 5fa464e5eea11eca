/*
 * Holds one phone number for an individual client as unchecked strings with a primary flag.
 */
namespace MelvaBex.OnvioClientInterface.Domain.Models.CreateIndividualClient
{
	public class CreateIndividualClientContactPhoneModelV1
	{
		public string PhoneNumber { get; set; }

		public string Extension { get; set; }

		public string PhoneType { get; set; }

		public bool IsPrimary { get; set; }
	}
}
