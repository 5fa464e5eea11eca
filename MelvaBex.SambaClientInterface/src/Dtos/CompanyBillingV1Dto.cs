/*
 * Holds the number of days until an invoice falls due.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    internal class CompanyBillingV1Dto
    {
        public int DaysUntilInvoiceIsDue { get; set; }
    }
}
