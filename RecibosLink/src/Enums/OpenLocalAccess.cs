namespace RecibosLink.Enums
{
    /// <summary>The user's answer to opening local files.</summary>
    public enum OpenLocalAccess
    {
        AccessDenied,
        AccessGranted
    }
}
