namespace MelvaBex.Bcl.Core.Configuration
{
    using MelvaBex.Bcl.Core.Utilities;

    /// <summary>
    /// When applied to a service, indicates to the logging framework to generate this, the
    /// highest priority applications first, and in descending order generate lower levels of
    /// logging information.
    /// </summary>
    public enum LoggingQuantity
    {
        /// <summary>
        /// Normal is zero, so it is the default value of LoggingQuantity. Values rise with the
        /// amount of logging; keep this order if levels are compared numerically.
        /// </summary>
        [Text(@"Normal")]
        Normal = 0,

        /// <summary>
        /// Verbose logging enables additional logging calls to occur such that
        /// the application can log custom records that might not typically occur in a
        /// "normal" log profile. The intent of verbose logging is to give some additional
        /// detail on application calls based on the method you are within.
        /// </summary>
        [Text(@"Verbose")]
        Verbose = 1,

        /// <summary>
        /// SessionVerbose logging enables additional logging calls to occur such that
        /// the application can log custom records that might not typically occur in a
        /// "normal" log profile. The intent of SessionVerbose logging is to give some additional
        /// detail on application calls based on the method you are within and make it easier to trace
        /// a methods execution within the log foldering system.
        /// </summary>
        [Text(@"SessionVerbose")]
        SessionVerbose = 2
    }
}
