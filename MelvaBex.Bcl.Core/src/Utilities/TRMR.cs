namespace MelvaBex.Bcl.Core.Utilities
{
    using System.Globalization;
    using System.Runtime.CompilerServices;

    public static class TRMR
    {
        /// <summary>
        /// Calculate the current transaction name based on the input generic T and current CALLER member name.
        /// </summary>
        /// <typeparam name="T">The type on which the CALLER member method is being executed.</typeparam>
        /// <param name="callerMemberName">The CALLER member name on which the method is being executed</param>
        /// <returns>The calculated transaction name based on provided input values.</returns>
        public static string GetTransactionName<T>([CallerMemberName] string callerMemberName = "")
            where T : class
        {
            // Called from NewtonJsonSerializer.Serialize with T = NewtonJsonSerializer, this gives
            // "MelvaBex.Bcl.Core.Utilities.NewtonJsonSerializer.Serialize". An explicit argument
            // replaces the compiler-supplied caller name.
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", typeof(T).FullName, callerMemberName);
        }
    }
}
