/*
 * Parses and formats decimals in invariant culture.
 */
namespace MelvaBex.Bcl.Core.Utilities
{
    using System.Globalization;

    public static class NumberUtilities
    {
        /// <summary>
        /// Allows a sign before or after the digits and a '.' point, but no whitespace, thousands
        /// separators or exponent: "12.5-" gives -12.5, "1,000" gives null.
        /// </summary>
        public static decimal? ConvertToDecimal(string value)
        {
            if (decimal.TryParse(value, (NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint), CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            return null;
        }

        public static string FormatDecimal(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
