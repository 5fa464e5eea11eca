namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A relationship type side available to a contact; SystemId names it (e.g. PREFERREDCONTACT).
    /// </summary>
    public class ContactRelationshipSideV1Dto
    {
        public string Id { get; set; }
        public string SystemId { get; set; }
    }
}
