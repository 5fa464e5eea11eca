using System.Collections.Generic;

namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// One page of a search result.
    /// </summary>
    public class PagedItemsDto<T>
    {
        public IEnumerable<T> Items { get; set; }
    }
}
