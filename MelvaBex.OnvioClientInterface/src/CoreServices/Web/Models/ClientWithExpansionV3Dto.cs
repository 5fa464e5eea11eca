namespace MelvaBex.CoreServices.Web.Models
{
    /// <summary>
    /// A client as returned by the client search.
    /// </summary>
    public class ClientWithExpansionV3Dto : ClientV3Dto
    {
    }
}
