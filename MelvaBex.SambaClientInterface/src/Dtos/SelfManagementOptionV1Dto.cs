/*
 * Code and description of a self-management option, without any Id.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class SelfManagementOptionV1Dto
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
