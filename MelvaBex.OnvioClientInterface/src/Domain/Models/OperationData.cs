namespace MelvaBex.OnvioClientInterface.Domain.Models
{
    using System.Net.Http;

    /// <summary>
    /// Wrapper class that indicates the
    /// operation to execute against an object.
    /// </summary>
    /// <typeparam name="T"> Type of the object to wrap. </typeparam>
    public class OperationData<T>
    {
        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        public T Dto
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        public HttpMethod Operation
        {
            // The HTTP method that is to be applied to Dto.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets an id.
        /// </summary>
        public string Id
        {
            // Identifies the target object.
            get;
            set;
        }
    }
}
