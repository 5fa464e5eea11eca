/*
 * JSON conversion contract restricted to reference types, reading from streams or strings and
 * writing to strings.
 */
namespace MelvaBex.Bcl.Core.Utilities
{
    using System.IO;

    public interface INewtonJsonSerializer
    {
        TResponse Deserialize<TResponse>(Stream response)
            where TResponse : class;

        TResponse Deserialize<TResponse>(string response)
            where TResponse : class;

        string Serialize<TRequest>(TRequest request)
            where TRequest : class;
    }
}
