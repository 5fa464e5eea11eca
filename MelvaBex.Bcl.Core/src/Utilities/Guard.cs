/*
 * Throws ArgumentNullException for null and ArgumentException for empty or blank text, naming the
 * parameter. Both string checks run the null check first.
 */
using System;

namespace MelvaBex.Bcl.Core.Utilities
{
    /// <summary>
    /// Argument checks that throw before any work is done.
    /// </summary>
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }

        public static void ArgumentNotNullOrEmpty(string value, string paramName)
        {
            ArgumentNotNull(value, paramName);
            if (value.Length == 0)
                throw new ArgumentException("The value cannot be empty.", paramName);
        }

        public static void ArgumentNotNullOrWhiteSpace(string value, string paramName)
        {
            ArgumentNotNull(value, paramName);
            // Trim removes all leading and trailing whitespace, so "  \t" fails while " a "
            // passes.
            if (value.Trim().Length == 0)
                throw new ArgumentException("The value cannot be empty or white space.", paramName);
        }
    }
}
