namespace Encode
{
    /// <summary>
    /// The Encode service client; callers use <see cref="EncodeRepository"/> itself.
    /// </summary>
    public interface IEncodeRepository
    {
    }
}
