namespace MelvaBex.CoreServices.Web.Models.Common
{
    public class FilterSearchSortRequest
    {
        /// <summary>
        /// The filter group as a JSON string.
        /// </summary>
        public string Filter { get; set; }
    }
}
