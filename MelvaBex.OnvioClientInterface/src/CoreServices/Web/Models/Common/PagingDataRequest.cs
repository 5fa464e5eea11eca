/*
 * Holds the paging values of a request: page size, page index and start index.
 */
namespace MelvaBex.CoreServices.Web.Models.Common
{
    public class PagingDataRequest
    {
        public int ItemsPerPage { get; set; }
        public int PageIndex { get; set; }
        public int StartIndex { get; set; }
    }
}
