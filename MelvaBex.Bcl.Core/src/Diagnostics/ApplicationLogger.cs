/*
 * Builds log records and writes them through log4net, and guarantees that an error carried by a
 * MelvaBexBaseException is written only once. Every public logging path normalizes the key and
 * then fills the record with the caller, the message, the exception and any extra values in
 * FillLogRecord. LogMessage then hands the record to the "App" logger at the chosen level.
 * LogError first checks the IsLogged flag on the exception and on its direct inner exception,
 * skips the write if either is set, and sets the flags after writing. For a MelvaBexWebException,
 * the message gets request and response details appended, with bodies truncated and sensitive
 * header values masked. LogSessionVerbose instead moves a shared file appender to a per-session
 * file before writing.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using Cobalt.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MelvaBex.Bcl.Core.Exceptions;
using MelvaBex.Bcl.Core.Extensions;

namespace MelvaBex.Bcl.Core.Diagnostics
{
    public static class ApplicationLogger
    {
        /// <summary>
        /// Used in place of any null or empty key, and as the key for the LogInfo overloads that
        /// take none.
        /// </summary>
        private const string DefaultKey = "DefaultKey";
        /// <summary>
        /// Longer keys are cut to this many characters. A 130-character key keeps only its first
        /// 100.
        /// </summary>
        private const int MaxKeyLength = 100;

        /// <summary>
        /// Name of the log4net logger used by LogMessage. Where its records end up depends on the
        /// log4net configuration for this name.
        /// </summary>
        private const string RootLogger = "App";

        /// <summary>
        /// Caps are counted in characters. A 12,000-character request body is logged as its first
        /// 10,000 characters. A response body is logged whole up to 50,000 characters.
        /// </summary>
        private const int ExceptionDetailsMaxRequestBody = 10000;
        private const int ExceptionDetailsMaxResponseBody = 50000;

        /// <summary>
        /// Matched by exact name, ignoring case. Values of these headers are written as "***";
        /// their names are still written.
        /// </summary>
        private static readonly string[] SensitiveHeaders = { "Authorization", "Proxy-Authorization", "Cookie", "Set-Cookie" };

        /// <summary>
        /// Public name for the logged-once marker, exposed for callers; the marking logic here uses
        /// MelvaBexBaseException.IsLogged.
        /// </summary>
        public const string ErrorHasBeenLoggedKey = "ErrorHasBeenLogged";

        /// <summary>
        /// Only builds the record and does not write it. The caller passes it on, for example to
        /// LogMessage or LogSessionVerbose. "class" holds the ReflectedType, not a name string.
        /// </summary>
        public static LogRecord CreateStandardLogRecord(string key, MemberInfo callerInfo)
        {
            key = NormalizeKey(key);
            var logRecord = new LogRecord(key);
            if (callerInfo != null)
            {
                logRecord.put("class", callerInfo.ReflectedType);
                logRecord.put("method", callerInfo.Name);
            }
            return logRecord;
        }

        /// <summary>
        /// Points the SessionVerboseLoggingAppender file at the given session before writing, so
        /// each session gets its own file; the file is only reopened when it is not already that
        /// session's file. One call at a time, as every session shares the appender.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void LogSessionVerbose(LogRecord logRecord, string sessionId)
        {
            try
            {
                // The cast assumes the default repository is a log4net Hierarchy. Any failure here
                // lands in the catch below.
                var rep = (Hierarchy)LogManager.GetRepository();
                var appenders = rep.GetAppenders();
                foreach (var fileAppender in
                    appenders.OfType<FileAppender>().Where(rfa => rfa.Name == "SessionVerboseLoggingAppender"))
                {
                    // Example: the file is ".../session_abc_xml.log" and sessionId is "xyz".
                    // EndsWith is false, so the path is cut just after the first "session_" and
                    // becomes ".../session_xyz_xml.log". When the sessionId already matches, the
                    // appender is left untouched.
                    if (fileAppender.File.EndsWith("session_" + sessionId + "_xml.log", StringComparison.OrdinalIgnoreCase) == false)
                    {
                        const string keyword = "session_";
                        fileAppender.File = fileAppender.File.Substring(
                            0,
                            fileAppender.File.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) + keyword.Length) +
                                            sessionId + "_xml.log";

                        // A log4net FileAppender applies a changed File only on ActivateOptions,
                        // which closes the old file and opens the new one.
                        fileAppender.ActivateOptions();
                    }
                }

                // Writes at Info through the logger of this name. Which appenders receive it is
                // decided by configuration.
                ILog sessionVerboseLog = LogManager.GetLogger("SessionVerboseLogging");
                sessionVerboseLog.Info(logRecord);
            }
            catch (Exception ex)
            {
                // The failure is written through LogError with this method as caller. The key
                // becomes "ApplicationLogger.LogSessionVerbose", and the record goes to the "App"
                // logger, not the session file.
                LogError(ex.Message, MethodBase.GetCurrentMethod(), LogRecordCategory.Application,
                    LogRecordSubcategory.General, ex);
            }
        }

        /// <summary>
        ///     Logs a log record through the root logger
        /// </summary>
        /// <param name="messageType">level the record is logged at</param>
        /// <param name="logRecord">record to log</param>
        public static void LogMessage(LogMessageType messageType, LogRecord logRecord)
        {
            try
            {
                var logger = LogManager.GetLogger(RootLogger);
                // Any value outside the five listed levels is written at Info.
                switch (messageType)
                {
                    case LogMessageType.Debug:
                        logger.Debug(logRecord);
                        break;
                    case LogMessageType.Info:
                        logger.Info(logRecord);
                        break;
                    case LogMessageType.Warn:
                        logger.Warn(logRecord);
                        break;
                    case LogMessageType.Error:
                        logger.Error(logRecord);
                        break;
                    case LogMessageType.Fatal:
                        logger.Fatal(logRecord);
                        break;
                    default:
                        logger.Info(logRecord);
                        break;
                }
            }
            catch
            {
                // logger might fail, in order not to break the app we swallow the exception
            }
        }

        #region helpers

        #region info/debug/warn

        /// <summary>
        /// Both short LogInfo overloads use DefaultKey; this one also passes no extra values.
        /// </summary>
        public static void LogInfo(MemberInfo callerInfo, string info)
        {
            LogInfo(callerInfo, DefaultKey, info);
        }

        public static void LogInfo(MemberInfo callerInfo, string info, IDictionary<string, object> logRecordValues)
        {
            LogInfo(callerInfo, DefaultKey, info, logRecordValues);
        }

        public static void LogInfo(MemberInfo callerInfo, string key, string info)
        {
            LogInfo(callerInfo, key, info, null);
        }

        /// <summary>
        /// Shared by the info, debug, warning and fatal paths. These never attach an exception and
        /// always mark the record as not customer-facing.
        /// </summary>
        public static void LogInfo(MemberInfo callerInfo, string key, string info,
            IDictionary<string, object> logRecordValues)
        {
            key = NormalizeKey(key);
            var logRecord = new LogRecord(key);
            FillLogRecord(logRecord, callerInfo, info, null, false, logRecordValues);
            LogMessage(LogMessageType.Info, logRecord);
        }

        public static void LogDebug(MemberInfo callerInfo, string key, string info)
        {
            LogDebug(callerInfo, key, info, null);
        }

        public static void LogDebug(MemberInfo callerInfo, string key, string info,
            IDictionary<string, object> logRecordValues)
        {
            key = NormalizeKey(key);
            var logRecord = new LogRecord(key);
            FillLogRecord(logRecord, callerInfo, info, null, false, logRecordValues);
            LogMessage(LogMessageType.Debug, logRecord);
        }

        public static void LogWarning(MemberInfo callerInfo, string key, string info)
        {
            LogWarning(callerInfo, key, info, null);
        }

        public static void LogWarning(MemberInfo callerInfo, string key, string info,
            IDictionary<string, object> logRecordValues)
        {
            key = NormalizeKey(key);
            var logRecord = new LogRecord(key);
            FillLogRecord(logRecord, callerInfo, info, null, false, logRecordValues);
            LogMessage(LogMessageType.Warn, logRecord);
        }

        #endregion

        #region error

        /// <summary>
        /// Unlike the other paths, this builds an ErrorLogRecord that carries category and
        /// subcategory as enum names, and it applies the log-once rule. When no errorKey is given,
        /// the key is "&lt;declaring type&gt;.&lt;member&gt;". Example: method Save declared on
        /// OrderStore gives "OrderStore.Save". The record's "class" value still uses ReflectedType.
        /// </summary>
        public static void LogError(string errorInfo, MemberInfo caller = null,
            LogRecordCategory category = LogRecordCategory.Application,
            LogRecordSubcategory subcategory = LogRecordSubcategory.General, Exception exception = null,
            bool isCustomerError = false, string errorKey = null, IDictionary<string, object> logRecordValues = null)
        {
            // defaulting key to <class>.<method>
            if(errorKey == null)
            {
                if(caller == null)
                {
                    // Without either value no key can be derived, so the call fails before
                    // anything is written.
                    throw new ArgumentNullException("errorKey",
                        "The errorKey parameter and the caller parameter cannot both be null.");
                }

                errorKey = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", caller.DeclaringType.Name,
                    caller.Name);
            }

            // if the given exception has already been logged, then skip it
            var exceptionLogStatus = GetMelvaBexExceptionLogStatus(exception);
            // A MelvaBex exception caught and rethrown through several layers, each calling
            // LogError, is written only by the first call.
            if(exceptionLogStatus.IsLogged)
                return;

            // Normalizing after the key is derived means a long "<type>.<member>" key is also cut
            // to 100 characters.
            errorKey = NormalizeKey(errorKey);
            var logRecord = new ErrorLogRecord(errorKey, category.ToString(), subcategory.ToString());
            FillLogRecord(logRecord, caller, errorInfo, exception, isCustomerError, logRecordValues);
            LogMessage(LogMessageType.Error, logRecord);

            // Marking happens only when the outer or direct inner exception is a
            // MelvaBexBaseException. A plain exception with a plain inner exception is written on
            // every call.
            if(exceptionLogStatus.IsMelvaBexException)
            {
                MarkExceptionAsLogged(exception);
            }
        }

        // marks exception (and inner exception if present) as logged
        private static void MarkExceptionAsLogged(Exception exception)
        {
            // Looks only one level deep. Exceptions nested below the direct inner exception keep
            // their flag.
            var melvaBexException = exception as MelvaBexBaseException;
            if(melvaBexException != null && !melvaBexException.IsLogged)
            {
                melvaBexException.IsLogged = true;
            }

            if(exception != null && exception.InnerException != null)
            {
                var innerMelvaBexException = exception.InnerException as MelvaBexBaseException;
                if(innerMelvaBexException != null && !innerMelvaBexException.IsLogged)
                {
                    innerMelvaBexException.IsLogged = true;
                }
            }
        }

        /// <summary>
        /// The outer exception's flag wins when it is set; otherwise the direct inner exception's
        /// flag decides. Example: a plain exception wrapping an already-logged MelvaBex exception
        /// gives IsLogged true, so the write is skipped. An unlogged MelvaBex exception wrapping an
        /// unlogged one gives IsMelvaBexException true and IsLogged false.
        /// </summary>
        private static GalleVexExceptionLogStatus GetMelvaBexExceptionLogStatus(Exception exception)
        {
            var status = new GalleVexExceptionLogStatus();

            // With no exception, both flags stay false. The error is written and nothing is
            // marked.
            if(exception == null)
                return status;

            // check if the exception is a MelvaBex exception and if it has already been logged
            var melvaBexException = exception as MelvaBexBaseException;
            if(melvaBexException != null)
            {
                status.IsMelvaBexException = true;
                status.IsLogged = melvaBexException.IsLogged;
            }

            // if inner exception is a melvabex exception (indicates that we have logged the area where it was thrown)
            // then take over its logged state
            if(!status.IsLogged && exception.InnerException != null)
            {
                var innerMelvaBexException = exception.InnerException as MelvaBexBaseException;
                if(innerMelvaBexException != null)
                {
                    status.IsMelvaBexException = true;
                    status.IsLogged = innerMelvaBexException.IsLogged;
                }
            }

            return status;
        }

        /// <summary>
        /// Returns an empty string unless the exception or its direct inner exception is a
        /// MelvaBexWebException. logMessage is assigned only once the whole text is built, so any
        /// exception thrown while formatting leaves the result empty.
        /// </summary>
        public static string GetAdditionalExceptionDetails(Exception exception)
        {
            var logMessage = string.Empty;

            if (exception == null)
                return logMessage;

            try
            {
                var exceptionIsMelvaBexWebException = false;
                var innerExceptionIsMelvaBexWebException = false;

                var melvaBexWebEx = exception as MelvaBexWebException;
                exceptionIsMelvaBexWebException = melvaBexWebEx != null;

                MelvaBexWebException innerMelvaBexWebEx = null;
                if (exception.InnerException != null)
                {
                    innerMelvaBexWebEx = exception.InnerException as MelvaBexWebException;
                    innerExceptionIsMelvaBexWebException = innerMelvaBexWebEx != null;
                }

                if (exceptionIsMelvaBexWebException || innerExceptionIsMelvaBexWebException)
                {
                    var sb = new StringBuilder();
                    // The leading line break makes the details start on a new line after the
                    // caller's message.
                    sb.AppendLine();

                    if (exceptionIsMelvaBexWebException)
                    {
                        sb.AppendLine("Verbose Logging:");
                        VerboseExceptionLoggingAppend(sb, melvaBexWebEx);
                    }

                    // When both levels are web exceptions, both sections are written, outer first.
                    if (innerExceptionIsMelvaBexWebException)
                    {
                        sb.AppendLine("Inner Exception Verbose Logging:");
                        VerboseExceptionLoggingAppend(sb, innerMelvaBexWebEx);
                    }

                    logMessage = sb.ToString();
                }
            }
            catch
            {
            }

            return logMessage;
        }

        #endregion

        #region fatal

        public static void LogFatalError(MemberInfo callerInfo, string key, string info)
        {
            LogFatalError(callerInfo, key, info, null);
        }

        /// <summary>
        /// Fatal uses the same filling as info and writes at Fatal level.
        /// </summary>
        public static void LogFatalError(MemberInfo callerInfo, string key, string info,
            IDictionary<string, object> logRecordValues)
        {
            key = NormalizeKey(key);
            var logRecord = new LogRecord(key);
            FillLogRecord(logRecord, callerInfo, info, null, false, logRecordValues);
            LogMessage(LogMessageType.Fatal, logRecord);
        }

        #endregion

        #region

        /// <summary>
        /// Example: null or "" gives "DefaultKey". A 150-character key gives its first 100
        /// characters. Shorter keys pass through unchanged.
        /// </summary>
        private static string NormalizeKey(string key)
        {
            var newKey = string.IsNullOrEmpty(key) ? DefaultKey : key;

            if(newKey.Length > MaxKeyLength)
            {
                newKey = newKey.Substring(0, MaxKeyLength); // truncate keys longer than the max length
            }

            return newKey;
        }

        /// <summary>
        /// Used by every logging path before LogMessage. Extra values are put last, in the
        /// dictionary's enumeration order.
        /// </summary>
        private static void FillLogRecord(LogRecord logRecord, MemberInfo callerInfo, string message, Exception exception,
            bool isCustomerError, IDictionary<string, object> logRecordValues)
        {
            if(callerInfo != null)
            {
                logRecord.put("class", callerInfo.ReflectedType);
                logRecord.put("method", callerInfo.Name);
            }

            // optional message
            message += GetAdditionalExceptionDetails(exception);
            logRecord.MetaInfo = message;

            logRecord.Exception = exception;
            logRecord.IsCustomerFacing = isCustomerError;

            if(logRecordValues != null)
            {
                foreach(KeyValuePair<string, object> kvp in logRecordValues)
                {
                    logRecord.put(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Writes the URI and method, then the status code, then request headers and body, then
        /// response headers and body. The status code is written even when AdditionalData is null;
        /// nothing after it is.
        /// </summary>
        private static void VerboseExceptionLoggingAppend(StringBuilder sb, MelvaBexWebException exception)
        {
            if(exception == null)
                return;

            // put all propeties on the exception into the log
            var additionalData = exception.AdditionalData;

            if(additionalData != null)
            {
                sb.AppendLine("Request Uri: " + additionalData.RequestUri);
                sb.AppendLine("Request Type: " + additionalData.RequestMethod);
            }

            sb.AppendLine("Status Code: " + exception.HttpStatusCode);

            // Add request/response header/body info
            if(additionalData == null)
                return;

            VerboseExceptionLoggingAppendHeaderDetails(sb, "Request Headers", additionalData.RequestHeaders);

            if(!string.IsNullOrEmpty(additionalData.RequestBody))
            {
                sb.AppendLine("Request Body:");
                sb.AppendLine(additionalData.RequestBody.Length > ExceptionDetailsMaxRequestBody
                    ? additionalData.RequestBody.Substring(0, ExceptionDetailsMaxRequestBody)
                    : additionalData.RequestBody);
            }

            VerboseExceptionLoggingAppendHeaderDetails(sb, "Response Headers", additionalData.ResponseHeaders);

            if(!string.IsNullOrEmpty(additionalData.ResponseBody))
            {
                sb.AppendLine("Response Body:");
                sb.AppendLine(additionalData.ResponseBody.Length > ExceptionDetailsMaxResponseBody
                    ? additionalData.ResponseBody.Substring(0, ExceptionDetailsMaxResponseBody)
                    : additionalData.ResponseBody);
            }
        }

        /// <summary>
        /// Writes nothing for null or empty headers. Otherwise writes a label with the count, such
        /// as "Request Headers (2):", then one "name: value" line per header.
        /// </summary>
        private static void VerboseExceptionLoggingAppendHeaderDetails(StringBuilder sb, string headerLabel,
            IDictionary<string, string> headers)
        {
            if (headers == null) return;

            if (!headers.Any()) return;

            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, "{0} ({1}):", headerLabel,
                headers.Count.ToString(CultureInfo.InvariantCulture)));

            foreach (var hdr in headers)
            {
                sb.AppendLine(hdr.Key + ": " + (IsSensitiveHeader(hdr.Key) ? "***" : hdr.Value));
            }
        }

        /// <summary>
        /// Example: "authorization" matches, "X-Authorization" does not.
        /// </summary>
        private static bool IsSensitiveHeader(string headerName)
        {
            return SensitiveHeaders.Contains(headerName, StringComparer.OrdinalIgnoreCase);
        }

        #endregion

        #endregion //helpers
    }
}
