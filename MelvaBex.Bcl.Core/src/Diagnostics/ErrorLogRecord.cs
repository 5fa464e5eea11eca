using Cobalt.Infrastructure.Logging;

namespace MelvaBex.Bcl.Core.Diagnostics
{
    /// <summary>
    /// A log record for an error, with its category and subcategory set.
    /// </summary>
    public class ErrorLogRecord : LogRecord
    {
        public ErrorLogRecord(string key, string category, string subcategory)
            : base(key)
        {
            putCategory(category, subcategory);
        }
    }
}
