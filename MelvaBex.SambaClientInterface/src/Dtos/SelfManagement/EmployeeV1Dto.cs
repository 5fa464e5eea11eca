namespace MelvaBex.SambaClientInterface.Dtos.SelfManagement
{
    /// <summary>
    /// Employee named in a self-management request.
    /// </summary>
    public class EmployeeV1Dto
    {
    }
}
