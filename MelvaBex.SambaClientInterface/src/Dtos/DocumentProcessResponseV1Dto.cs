/*
 * Reports, by Id, whether processing of a document is complete.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class DocumentProcessResponseV1Dto : BaseDto
    {
        public bool IsComplete { get; set; }
    }
}
