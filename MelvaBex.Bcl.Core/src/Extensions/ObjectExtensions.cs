/*
 * Expression and membership helpers: one reads a name out of a lambda, and the In overloads test
 * whether a value occurs in a set using default equality.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MelvaBex.Bcl.Core.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// source is never read; it only lets T be inferred from an instance. x =&gt; x.Name
        /// returns "Name". x =&gt; "Total", a constant, returns "Total". Any other body shape
        /// throws ArgumentException.
        /// </summary>
        public static string GetPropertyName<T, TResult>(this T source, Expression<System.Func<T, TResult>> expression)
        {
            var constantExpression = expression.Body as ConstantExpression;

            if (constantExpression != null)
            {
                return constantExpression.Value.ToString();
            }

            var memberExpression = expression.Body as MemberExpression;

            if (memberExpression != null)
            {
                return memberExpression.Member.Name;
            }

            throw new System.ArgumentException("Parameter must be a constant or member expression.", "expression");
        }

        /// <summary>
        /// Uses the default equality comparer for T. A null range throws ArgumentNullException from
        /// Enumerable.Contains.
        /// </summary>
        internal static bool In<T>(this T value, IEnumerable<T> range)
        {
            return System.Linq.Enumerable.Contains(range, value);
        }

        /// <summary>
        /// Values are boxed and compared with Equals, so 2.In(1, 2, 3) is true. A string "2" would
        /// not match the number 2.
        /// </summary>
        internal static bool In(this object value, params object[] range)
        {
            return System.Linq.Enumerable.Contains(range, value);
        }
    }
}
