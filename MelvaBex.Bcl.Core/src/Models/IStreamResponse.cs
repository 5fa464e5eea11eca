/*
 * Pairs an HTTP status code with a response body stream.
 */
namespace MelvaBex.Bcl.Core.Models
{
    using System.IO;
    using System.Net;

    public interface IStreamResponse
    {
        HttpStatusCode StatusCode { get; set; }

        Stream Stream { get; set; }
    }
}
