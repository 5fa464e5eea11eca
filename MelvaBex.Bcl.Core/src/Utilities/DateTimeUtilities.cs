namespace MelvaBex.Bcl.Core.Utilities
{
    using System;
    using System.Globalization;

    public static class DateTimeUtilities
    {
        private const string _dateFormat = "yyyy-MM-dd";
        /// <summary>
        /// "o" comes first because FormatAsDateTime writes with it, which keeps its output
        /// parseable by ConvertToDateTime.
        /// </summary>
        private static readonly string[] _dateTimeFormats = new string[] { "o", "s", "u", "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-ddTHH:mm:ss.fK", "yyyy-MM-ddTHH:mm:ss.ffK", "yyyy-MM-ddTHH:mm:ss.ffffK", "yyyy-MM-ddTHH:mm:ss.fffffK", "yyyy-MM-ddTHH:mm:ss.ffffffK", "yyyy-MM-ddTHH:mm:ss.fffffffK", "yyyy-MM-ddTHH:mm:ss.fffK" };

        public static bool IsValidDate(string dateText)
        {
            return ConvertToDate(dateText).HasValue;
        }

        public static bool IsValidDateTime(string dateText)
        {
            return ConvertToDateTime(dateText).HasValue;
        }

        public static DateTime? ConvertToDate(string dateText)
        {
            // Only the exact yyyy-MM-dd form parses; null, empty or other text returns null.
            if (DateTime.TryParseExact(dateText, _dateFormat, CultureInfo.InvariantCulture, (DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal), out var convertedDateTime))
            {
                return DateTime.SpecifyKind(convertedDateTime, DateTimeKind.Utc);
            }

            return null;
        }

        public static DateTime? ConvertToDateTime(string dateText)
        {
            // Text without an offset is taken as UTC, and text with one is converted, so
            // 10:00+02:00 becomes 08:00.
            if (DateTime.TryParseExact(dateText, _dateTimeFormats, CultureInfo.InvariantCulture, (DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal), out var convertedDateTime))
            {
                return DateTime.SpecifyKind(convertedDateTime, DateTimeKind.Utc);
            }

            return null;
        }

        public static string FormatAsDateTime(DateTime dateTime)
        {
            // Local values are rejected rather than converted. Unspecified values are labelled UTC
            // without shifting the clock.
            if (dateTime.Kind == DateTimeKind.Local)
            {
                throw new ArgumentOutOfRangeException(@"dateTime", @"All DateTime's must be DateTimeKind.Utc or DateTimeKind.Unspecified");
            }

            // Remove ability of DateTime to be unknown kind.
            if (dateTime.Kind == DateTimeKind.Unspecified)
            {
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            }

            // All of our formats will be able to support this format!
            return dateTime.ToString(_dateTimeFormats[0], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// There is no Kind check here; the date part is written as stored.
        /// </summary>
        public static string FormatAsDate(DateTime dateTime)
        {
            return dateTime.ToString(_dateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Our Oracle and MSSQL databases have a resolution of 1 microsecond - This code snippet is used to truncate
        /// the resolution of additional detail to ensure it matches the precision that is able to be returned from the database.
        /// </summary>
        public static DateTime TrimToDatabasePrecision(this DateTime dateTime)
        {
            // One tick is 100 ns, so dividing by 10 drops the sub-microsecond digits: 1234567
            // ticks becomes 1234560. The result has Kind Unspecified.
            return new DateTime(dateTime.Ticks / 10 * 10);
        }

        public static DateTime ChangeKind(DateTime time, DateTimeKind outputKind)
        {
            // Cannot switch to same time, immediately return.
            if (time.Kind == outputKind)
            {
                return time;
            }

            // SpecifyKind only relabels the Kind; the clock value is never converted.
            return DateTime.SpecifyKind(time, outputKind);
        }

        /// <summary>
        /// This applies the same relabelling as above, and null stays null.
        /// </summary>
        public static DateTime? ChangeKind(DateTime? time, DateTimeKind outputKind)
        {
            if (time.HasValue)
            {
                var realTime = time.Value;
                // Cannot switch to same time, immediately return.
                if (realTime.Kind == outputKind)
                {
                    return time;
                }

                return DateTime.SpecifyKind(realTime, outputKind);
            }

            return null;
        }
    }
}
