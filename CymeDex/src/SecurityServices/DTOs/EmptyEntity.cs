using Newtonsoft.Json;

namespace CymeDex.SecurityServices.DTOs
{
    /// <summary>
    /// This completely empty class will convert to {} in JSON
    /// </summary>
    [JsonObject] // For Serialization
    public sealed class EmptyEntity
    {
    }
}
