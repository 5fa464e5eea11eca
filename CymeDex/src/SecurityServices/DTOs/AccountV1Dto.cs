/*
 * One entry from the profiles account list. GetLinkedAccountsByCompanyId matches entries on
 * CompanyId and returns their LinkedAccountId. CreateDate is kept as unparsed text.
 */
namespace CymeDex.SecurityServices.DTOs
{
    public class AccountV1Dto
  {
    public string AccountName { get; set; }
    public bool Active { get; set; }
    public string MelvabexFirmId { get; set; }
    public string Bluid { get; set; }
    public string CompanyId { get; set; }
    public string CompanyName { get; set; }
    public string ContactId { get; set; }
    public string CreateDate { get; set; }
    public bool Home { get; set; }
    public string LinkedAccountId { get; set; }
    public string PrimaryProduct { get; set; }
        }
}
