/*
 * Contract for a DTO whose one member is a settable string identifier.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public interface IBaseDto
    {
        string Id { get; set; }
    }
}
