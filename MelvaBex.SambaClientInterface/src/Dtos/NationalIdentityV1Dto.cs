/*
 * Holds a national identity value with its kind, company, country and masked form.
 */
using System.ComponentModel.DataAnnotations;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class NationalIdentityV1Dto : BaseDto
    {
        public NamedReferenceDto Kind { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// Only Identity is marked Required, so DataAnnotations validation fails when it is null or
        /// empty.
        /// </summary>
        [Required]
        public string Identity { get; set; }
        public string Masked { get; set; }
        public string CountryOfRegistration { get; set; }
    }
}
