/*
 * Describes a company record: the API version, the language, and created and updated stamps kept
 * as strings. It also holds the owner contact and client entries, currency symbol, decimal digits
 * and phone format. Four flags say whether entries and billing need projects or approval.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class CompanyMain : BaseDto
    {
        public string ApiVersion { get; set; }

        public string Lang { get; set; }

        public string Created { get; set; }

        public string Updated { get; set; }

        public OwnerContact OwnerContact { get; set; }

        public CompanyClient CompanyClient { get; set; }

        public string CurrencySymbol { get; set; }

        public string DefaultPhoneNumberFormat { get; set; }

        public string CurrencyDecimalDigits { get; set; }

        public bool RequireProjectsForTimeAndExpenseEntry { get; set; }

        public bool RequireApprovalForTimeAndExpenseEntry { get; set; }

        public bool RequireApprovalForReceiptAndAdjustmentEntry { get; set; }

        public bool RequireApprovalForBilling { get; set; }
    }
}
