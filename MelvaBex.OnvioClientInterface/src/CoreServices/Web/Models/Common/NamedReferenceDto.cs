namespace MelvaBex.CoreServices.Web.Models.Common
{
    /// <summary>
    /// A reference to another record by id, with its name where known.
    /// </summary>
    public class NamedReferenceDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
