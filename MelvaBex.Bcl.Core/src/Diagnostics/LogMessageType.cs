namespace MelvaBex.Bcl.Core.Diagnostics
{
    /// <summary>
    /// Describes the log message type, DEBUG, INFO, WARN, ERROR, FATAL, etc.
    /// </summary>
    public enum LogMessageType
    {
        /// <summary>
        /// Values ascend with severity, from Debug at zero to Fatal at four.
        /// </summary>
        Debug = 0,

        Info = 1,

        Warn = 2,

        Error = 3,

        Fatal = 4,
    }
}
