/*
 * Holds a raw Data string tied to a contact through ContactId, with its own Id.
 */
namespace CymeDex.DMS.DTOs
{
    public class ContactData
    {
        public string Id { get; set; }

        public string ContactId { get; set; }

        public string Data { get; set; }
    }
}
