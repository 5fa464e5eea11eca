namespace Encode.Utilities
{
    /// <summary>
    /// Inside namespace Encode the name Utilities means this namespace, so EncodeRepository's
    /// "Utilities.Guard" calls land here; they are handed on to MelvaBex.Bcl.Core.Utilities.Guard.
    /// </summary>
    internal static class Guard
    {
        public static void ArgumentNotNull(object value, string name) =>
            MelvaBex.Bcl.Core.Utilities.Guard.ArgumentNotNull(value, name);

        public static void ArgumentNotNullOrWhiteSpace(string value, string name) =>
            MelvaBex.Bcl.Core.Utilities.Guard.ArgumentNotNullOrWhiteSpace(value, name);
    }
}
