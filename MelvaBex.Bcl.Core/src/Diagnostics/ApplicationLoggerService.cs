/*
 * Instance wrapper that implements IApplicationLoggerService by forwarding each call unchanged to
 * the static ApplicationLogger, with the same defaults.
 */
using System.Collections.Generic;
using System.Reflection;

using Cobalt.Infrastructure.Logging;

namespace MelvaBex.Bcl.Core.Diagnostics
{
    public class ApplicationLoggerService : IApplicationLoggerService
    {
        /// <summary>
        /// A null or empty key is replaced by "DefaultKey" inside ApplicationLogger.
        /// </summary>
        public void LogInfo(MemberInfo callerInfo, string key, string info, IDictionary<string, object> logRecordValues = null)
        {
            ApplicationLogger.LogInfo(callerInfo, key, info, logRecordValues);
        }
        
        /// <summary>
        /// Throws ArgumentNullException when caller and errorKey are both null, as the static
        /// method does.
        /// </summary>
        public void LogError(string errorInfo, MemberInfo caller = null, LogRecordCategory category = LogRecordCategory.Application, LogRecordSubcategory subcategory = LogRecordSubcategory.General, System.Exception exception = null, bool isCustomerError = false, string errorKey = null, IDictionary<string, object> logRecordValues = null)
        {
            ApplicationLogger.LogError(errorInfo, caller, category, subcategory, exception, isCustomerError, errorKey, logRecordValues);
        }
   }
}
