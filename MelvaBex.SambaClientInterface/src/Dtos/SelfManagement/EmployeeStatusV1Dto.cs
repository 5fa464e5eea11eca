/*
 * One employee's status string and message, used per person in responses.
 */
namespace MelvaBex.SambaClientInterface.Dtos.SelfManagement
{
    public class EmployeeStatusV1Dto
    {        
        public EmployeeV1Dto Employee { get; set; }            
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
