namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A relationship between two contacts (v4).
    /// </summary>
    public class ContactRelationshipV4Dto
    {
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        public string Created { get; set; }
        public string Updated { get; set; }
    }
}
