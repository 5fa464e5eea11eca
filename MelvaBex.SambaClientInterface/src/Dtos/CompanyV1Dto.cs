/*
 * Internal aggregate pairing a client id with company contact details and billing settings.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    internal class CompanyV1Dto
    {
        public string ClientId { get; set; }
        public ContactV1Dto CompanyDetails { get; set; }
        public CompanyBillingV1Dto CompanyBilling { get; set; }
    }
}
