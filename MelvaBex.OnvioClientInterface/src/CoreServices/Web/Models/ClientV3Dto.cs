/*
 * A core-service client with all fields kept as text, including the Created and Updated stamps.
 * NameFormat and PrimaryContact are NamedReferenceDto references, and ClientWithExpansionV3Dto
 * adds nothing to this type.
 */
using MelvaBex.CoreServices.Web.Models.Common;

namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A client of the core service (v3).
    /// </summary>
    public class ClientV3Dto
    {
        public string Id { get; set; }
        public string ApiVersion { get; set; }
        public string Lang { get; set; }
        public string Created { get; set; }
        public string Updated { get; set; }
        public string CompanyId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public NamedReferenceDto NameFormat { get; set; }
        public NamedReferenceDto PrimaryContact { get; set; }
    }
}
