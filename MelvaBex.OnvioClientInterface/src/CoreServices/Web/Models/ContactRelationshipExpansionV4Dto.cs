using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A relationship with the related contact and the side it takes; ContactExpanded is filled
    /// when the "contactExpanded" expansion is asked for.
    /// </summary>
    public class ContactRelationshipExpansionV4Dto : ContactRelationshipV4Dto
    {
        public string Id { get; set; }
        public NamedReferenceDto Contact { get; set; }
        public NamedReferenceDto RelationshipSide { get; set; }
        public ContactV7Dto ContactExpanded { get; set; }
    }
}
