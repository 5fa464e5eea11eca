/*
 * Has no members, so each social media entry of a contact holds no data.
 */
namespace MelvaBex.CoreServices.Web.Models
{
    public class ContactSocialMediumV1Dto
    {
    }
}
