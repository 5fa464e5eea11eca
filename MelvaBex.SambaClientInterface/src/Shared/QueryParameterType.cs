/*
 * Internal query parameter kinds, each with its camelCase parameter name in a Text attribute.
 */
using MelvaBex.OnvioClientInterface.Attributes;

namespace MelvaBex.SambaClientInterface.Shared
{
    internal enum QueryParameterType
    {
        [Text("orderBy")]
        OrderBy,

        [Text("search")]
        Search,

        [Text("searchBy")]
        SearchBy,

        [Text("filter")]
        Filter,

        /// <summary>
        /// StartIndex and PageIndex are separate entries with separate names.
        /// </summary>
        [Text("startIndex")]
        StartIndex,

        [Text("pageIndex")]
        PageIndex,

        [Text("itemsPerPage")]
        ItemsPerPage,

        [Text("expand")]
        Expand
    }
}
