/*
 * Reports one named process with its status and any error message.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class ProcessInformationV1Dto
    {
        public string ProcessName { get; set; }
        public string Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
