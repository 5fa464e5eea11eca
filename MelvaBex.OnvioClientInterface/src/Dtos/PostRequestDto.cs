/*
 * Bundles filter-search-sort criteria, paging data and an expand string; with no JSON attributes,
 * the property names serialize unchanged.
 */
namespace MelvaBex.OnvioClientInterface.Dtos
{
    using MelvaBex.CoreServices.Web.Models.Common;

    public class PostRequestDto
    {
        public FilterSearchSortRequest FilterSearchSortRequest { get; set; }

        public PagingDataRequest PagingDataRequest { get; set; }

        public string Expand { get; set; }
    }
}
