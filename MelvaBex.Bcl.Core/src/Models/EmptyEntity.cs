namespace MelvaBex.Bcl.Core.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Provide this type as the response/request type of the deserialize/serialize methods to
    /// ignore the content of the JSON streams.
    /// </summary>
    [JsonObject]
    public sealed class EmptyEntity
    {
    }
}
