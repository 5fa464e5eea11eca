/*
 * Wraps the upload data of an employee document in a Data property.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class UploadEmployeeDocumentResponseV1Dto
    {
        public EmployeeUploadDataDto Data { get; set; }
    }
}
