/*
 * Adds a Name string to whatever BaseDto provides.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class NamedReferenceDto: BaseDto
    {
        public string Name { get; set; }
    }
}
