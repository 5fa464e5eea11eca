/*
 * Adds a Name string to what BaseDto provides, for an owner contact.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class OwnerContact : BaseDto
    {
        public string Name { get; set; }
    }
}
