/*
 * Links image data, held as a string, to a contact id.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class ContactImageV1Dto : BaseDto
    {
        public string ContactId { get; set; }
        public string ImageData { get; set; }
    }
}
