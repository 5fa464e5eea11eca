using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MelvaBex.Bcl.Core.Common
{
    /// <summary>
    /// Unlike InvariantCulture.Format, only string arguments are accepted here.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class StringFormatter
    {
        /// <summary>
        /// This format method even if the IFormatProvider is not passed, it always uses
        /// the invariant culture
        /// </summary>
        public static string Format(string format, params string[] args)
        {
            // The invariant culture only affects formatting of the provided arguments; since they
            // are strings, it matters only for format items with culture-sensitive handling.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
