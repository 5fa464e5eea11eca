/*
 * Paging, ordering, search, filter and expand options, all held as strings; ToDictionary leaves
 * out any field that is null.
 */
namespace MelvaBex.SambaClientInterface.Shared
{
    public class FilterAndSearchDto
    {
        public string OrderBy { get; set; }

        public string Search { get; set; }

        public string SearchBy { get; set; }

        public string Filter { get; set; }

        public string StartIndex { get; set; }

        public string PageIndex { get; set; }

        public string ItemsPerPage { get; set; }

        public string Expand { get; set; }
    }
}
