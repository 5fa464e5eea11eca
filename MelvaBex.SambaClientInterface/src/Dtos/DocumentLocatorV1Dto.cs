/*
 * Names a document and carries its on-conflict setting as a string.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class DocumentLocatorV1Dto
    {
        public string Name { get; set; }
        public string OnConflict { get; set; }
    }
}
