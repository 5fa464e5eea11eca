/*
 * Has no members, so each category item of a contact holds no data.
 */
namespace MelvaBex.CoreServices.Web.Models
{
    public class ContactContactCategoryV1Dto
    {
    }
}
