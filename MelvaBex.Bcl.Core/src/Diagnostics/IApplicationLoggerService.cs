namespace MelvaBex.Bcl.Core.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Default parameter values below are compiled into each calling assembly, so a changed default
    /// only reaches callers after they are recompiled.
    /// </summary>
    public interface IApplicationLoggerService
    {
        /// <summary>
        /// Logs an INFO level record.
        /// </summary>
        /// <param name="callerInfo">The type object with all the details needed to determine the class, method and line the log call is being made from.</param>
        /// <param name="key">The INFO message to log in the log file.</param>
        /// <param name="info">The INFO message to log in the log file.</param>
        /// <param name="logRecordValues">A dictionary<string, object> set of elements to be included in the log message for debugging purposes.</object></string></param>
        /// <exception cref="ArgumentNullException">An instance of callerInfo was not provided.</exception>
        /// <exception cref="ArgumentNullDataException">key - An instance of key was not provided.</exception>
        /// <exception cref="ArgumentNullException">info - An instance of info was not provided.</exception>
        /// <example>_logger.LogInfo(MethodBase.GetCurrentMethod(), @"GetSessionPerformanceMetrics", @"Transaction Ended");</example>
        void LogInfo(MemberInfo callerInfo, string key, string info, IDictionary<string, object> logRecordValues = null);

        /// <summary>
        /// Logs an ERROR level record.
        /// </summary>
        /// <param name="errorInfo">The error message to log in the log file.</param>
        /// <param name="caller">The type object with all the details needed to determine the class, method and line the log call is being made from.</param>
        /// <param name="category">LogRecordCategory.Application if no category is provided by explicit method overload.</param>
        /// <param name="subcategory">LogRecordSubcategory.General if no category is provided by explicit method overload.</param>
        /// <param name="exception">The thrown exception's details - usually this will be the 'ex' variable in the catch block.</param>
        /// <param name="isCustomerError">If the user-level application caused the error, set this flag to true.</param>
        /// <param name="errorKey">A key value used for classifying a particular type of error - defaults to 'errorInfo' if not provided.</param>
        /// <param name="logRecordValues">A dictionary<string, object> set of elements to be included in the log message for debugging purposes.</object></string></param>
        /// <exception cref="ArgumentNullException">Excpetion is thrown by the underlying Of-Moxy logging mechanism classifying a textual log record did not have an instance of caller.</exception>
        /// <example>_logger.LogError(@"Unable to find template with folder id: 10000", MethodBase.GetCurrentMethod(), LogRecordCategory.Application, LogRecordSubcategory.General, ex, false, @"GetTemplate_NotFound", new Dictionary<string, object> { { @"@templateFolderId", templateFolderId } });</example>
        void LogError(string errorInfo, MemberInfo caller = null, LogRecordCategory category = LogRecordCategory.Application, LogRecordSubcategory subcategory = LogRecordSubcategory.General, Exception exception = null, bool isCustomerError = false, string errorKey = null, IDictionary<string, object> logRecordValues = null);
    }
}
