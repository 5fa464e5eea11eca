/*
 * One filter condition given by three strings: By, Op and Value.
 */
namespace MelvaBex.CoreServices.Web.Models
{
    public class FilterItemRequest
    {
        public string By { get; set; }
        public string Op { get; set; }
        public string Value { get; set; }
    }
}
