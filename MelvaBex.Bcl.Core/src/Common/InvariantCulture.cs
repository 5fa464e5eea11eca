using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace MelvaBex.Bcl.Core.Common
{
    /// <summary>
    /// Static class providing culture-invariant formatting and parsing functions.
    /// </summary>
    /// <remarks>
    /// Discussion: The motivation for the Invariant Culture comes from the need
    /// to have a stable format that can be persisted. For example, consider double.MaxValue.
    /// In the InvariantCulture this would be "1.7976931348623157E+308" while in
    /// the da-DK culture this would become the following string "1,7976931348623157E+308".
    /// Now if we where to persist this string value to file in the da-DK culture,
    /// and three weeks later someone decided that he wanted to see open the file
    /// in i.e. a different culture, say en-US, and recompile the application, the result
    /// would be quite catastrophic! The number "1,7976931348623157E+308" would now be
    /// read as 17976931348623157E+308, whereas it would have been more convenient that
    /// a parsing exception was thrown when stumbling over the first separation mark.
    ///
    /// It is thus not necessarily a good idea to use the current culture when writing to a file.
    /// When this class provide methods to convert to string, remember to make sure that the string
    /// is not used to persist information to files. The major risk here is of course what may
    /// happen when P/INVOke'ing (passing strings to non-managed dll's, such as unmanaged C++ dlls)
    /// if the strings are not correctly formatted.
    /// </remarks>
    [ExcludeFromCodeCoverage]
    public static class InvariantCulture
    {
        /// <summary>
        /// Invariant casing keeps results stable across cultures, so a lowered key compares the
        /// same on every machine.
        /// </summary>
        public static string ToLower(string input)
        {
            return input.ToLowerInvariant();
        }

        public static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static StringBuilder AppendFormat(StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Boolean conversion of strings accepts only "True" or "False", case-insensitive,
        /// regardless of culture.
        /// </summary>
        public static bool ToBoolean(object value)
        {
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static bool ToBoolean(string value)
        {
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses using invariant patterns, so month and day order does not follow the current
        /// machine's culture.
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(object value)
        {
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(string value)
        {
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(string value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public static int ToInt32(object value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static int ToInt32(string value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static string ToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string ToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A null format yields the general format; with the invariant culture, the decimal
        /// separator is always a period.
        /// </summary>
        public static string ToString(double value, string format = null)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string ToString(bool value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Boolean.TryParse has no culture parameter; it accepts "true" or "false" in any case,
        /// with surrounding whitespace.
        /// </summary>
        public static bool TryParseToBoolean(string value, out bool result)
        {
            return Boolean.TryParse(value, out result);
        }

        /// <summary>
        /// DateTimeStyles.None means that a value without an offset is returned with
        /// DateTimeKind.Unspecified.
        /// </summary>
        public static bool TryParseToDateTime(string value, out DateTime result)
        {
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        public static bool TryParseToDecimal(string value, out decimal result)
        {
            // NumberStyles.Number permits thousands separators but no exponent, so "1e3" fails
            // while "1,000.5" gives 1000.5.
            return Decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParseToDouble(string value, out double result)
        {
            // Unlike NumberStyles.Float, this combination also accepts thousands separators, so
            // "1,234.5" parses to 1234.5; "NaN" and infinity symbols still match the invariant
            // culture.
            return Double.TryParse(
                value,
                NumberStyles.AllowLeadingWhite                     |
                    NumberStyles.AllowTrailingWhite                |
                    NumberStyles.AllowLeadingSign                  |
                    NumberStyles.AllowDecimalPoint                 |
                    NumberStyles.AllowThousands                    |
                    NumberStyles.AllowExponent,
                 CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParseToInt32(string value, out Int32 result)
        {
            return Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
    }
}
