/*
 * Holds a list of filter items sent together in a request.
 */
namespace MelvaBex.CoreServices.Web.Models
{
    public class FilterGroupRequest
    {
        public FilterItemRequest[] Items { get; set; }
    }
}
