/*
 * E-mail entry of a contact, in which only the Email string is marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace MelvaBex.SambaClientInterface.Dtos
{
    public class ContactEmailV1Dto : BaseDto
    {
        [Required]
        public virtual string Email { get; set; }
        public virtual string PrimaryEmail { get; set; }
    }
}
