namespace MelvaBex.Bcl.Core.Models
{
    using System.IO;
    using System.Net;

    /// <summary>
    /// Stores a stream object (intended for WCF framework wrapping of stream).
    /// </summary>
    public class StreamResponseEntity : IStreamResponse
    {
        /// <summary>
        /// Plain holder; nothing here opens, rewinds or disposes the Stream.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

        public Stream Stream { get; set; }
    }
}
