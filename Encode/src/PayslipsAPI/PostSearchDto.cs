/*
 * A search body: the Filter text, wrapped in FilterSearchSort, plus an Expand text.
 */
namespace Encode.PayslipsAPI
{
    public class PostSearchDto
    {
        public FilterSearchSortRequest FilterSearchSort { get; set; }
        public string Expand { get; set; }
    }

    public class FilterSearchSortRequest
    {
        public string Filter { get; set; }
    }
}
