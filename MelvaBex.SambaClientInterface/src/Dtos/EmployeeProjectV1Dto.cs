/*
 * Describes a project by name, product type, primary association id and type, and a processing
 * year kept as a string.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class EmployeeProjectV1Dto
    {
        public string Name { get; set; }

        public string ProductType { get; set; }

        public string PrimaryAssociationId { get; set; }

        public string PrimaryAssociationType { get; set; }

        public string ProcessingYear { get; set; }
    }
}
