/*
 * Phone entry of a contact, with a required number and an optional phone type string.
 */
using System.ComponentModel.DataAnnotations;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class ContactPhoneV1Dto : BaseDto
    {
        [Required]
        public string Number { get; set; }
        public string PhoneType { get; set; }
    }
}
