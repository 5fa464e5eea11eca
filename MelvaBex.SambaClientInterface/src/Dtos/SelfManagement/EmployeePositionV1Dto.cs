/*
 * Code and description of a position, both overridable by subclasses.
 */
namespace MelvaBex.SambaClientInterface.Dtos.SelfManagement
{
    public class EmployeePositionV1Dto
    {
        public virtual string Code { get; set; }
        public virtual string Description { get; set; }       
    }
}
