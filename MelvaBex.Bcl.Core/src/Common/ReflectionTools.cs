using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace MelvaBex.Bcl.Core.Common
{
    /// <summary>
    /// Class containing tools for simplifying common operations based on reflection, particularly for getting properties.
    /// </summary>
    public static class ReflectionTools
    {
        /// <summary>
        /// Returns a MemberInfo representing the member referenced by the property expression,
        /// or throws an exception if the expression does not reference a member.
        /// </summary>
        /// <param name="propertyExpression">The expression referencing a property</param>
        /// <returns>MemberInfo for the property</returns>
        public static MemberInfo GetPropertyInfo(Expression<Func<object>> propertyExpression)
        {
            // Only property members pass; a field or method reference raises ArgumentException
            // below.
            MemberExpression memberExpression;
            // If evaluating a property, the expression tree will have an extra node for Convert;
            // we need to drill down to find the actual property member expression.
            UnaryExpression unaryExpression = propertyExpression.Body as UnaryExpression;
            // A value-type property boxed to object shows up as a Convert node wrapping the member
            // access, so the operand is unwrapped first.
            if (unaryExpression != null)
            {
                memberExpression = unaryExpression.Operand as MemberExpression;
            }
            else
            {
                memberExpression = propertyExpression.Body as MemberExpression;
            }

            if (memberExpression == null)
            {
                throw new ArgumentException("'propertyExpression' should be a member expression");
            }

            // Field references also produce a MemberExpression, so the member type is checked
            // explicitly.
            if (memberExpression.Member.MemberType != MemberTypes.Property)
            {
                throw new ArgumentException("'propertyExpression' should be a member property");
            }

            return memberExpression.Member;
        }
        public static string GetDataMemberName(MemberInfo memberInfo)
        {
            // The attribute is looked up without inheritance, so it must be declared on this exact
            // member.
            var attribute = memberInfo.GetCustomAttribute(typeof(DataMemberAttribute), false) as DataMemberAttribute;
            if (attribute == null)
            {
                throw new ArgumentException("'memberInfo' should have a DataMemberAttribute for this property");
            }

            // Without an explicit name the data member is named after the member itself.
            return attribute.Name ?? memberInfo.Name;
        }

        /// <summary>
        /// Walks a dotted path such as "A.B", resolving each segment on the type of the previous
        /// property; returns null for an empty path or any unresolved segment, never a partial
        /// list.
        /// </summary>
        public static ReadOnlyCollection<MemberInfo> GetPropertyInfoList(Type type, string propertyName, bool ignoreCase = false)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return null;
            }

            Type currentType = type;
            var members = new List<MemberInfo>();

            var propertyNames = propertyName.Split('.');
            foreach (string name in propertyNames)
            {
                // Allow underneath properties to be public.
                MemberInfo member = FindPropertyPublic(currentType, name, ignoreCase);
                
                if (member == null)
                {
                    return null;
                }

                // Ensure the property name not only matches ignoring the case, also need to make sure the case is the same
                // as its data member name (the property's own name when it has no DataMemberAttribute)
                if (ignoreCase && name != (member.IsDefined(typeof(DataMemberAttribute), false) ? GetDataMemberName(member) : member.Name))
                {
                    return null;
                }

                // The next segment is looked up on this property's declared type, not its runtime
                // type.
                currentType = ((PropertyInfo)member).PropertyType;
                members.Add(member);
            }

            if (members.Count > 0)
            {
                return members.AsReadOnly();
            }

            return null;
        }

        /// <summary>
        /// Returns null both when nothing matches and when several public instance properties
        /// match, such as case-insensitive name clashes.
        /// </summary>
        public static MemberInfo FindPropertyPublic(Type type, string propertyName, bool ignoreCase = false)
        {
            MemberFilter filter = ignoreCase ? Type.FilterNameIgnoreCase : Type.FilterName;
            MemberInfo[] members = type.FindMembers(MemberTypes.Property,
                                                    BindingFlags.Public | BindingFlags.Instance,
                                                    filter, propertyName);
            // Zero or several matches are treated the same, so callers cannot tell a missing name
            // from an ambiguous one.
            if (members.Length != 1)
            {
                return null;
            }

            return members[0];
        }

        public static object GetPropertyPublic(object targetObject, string fieldName)
        {
            return targetObject.GetType().InvokeMember(targetObject,
                                                       fieldName,
                                                       BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
        }

        public static void SetPropertyPublic(object targetObject, string fieldName, object fieldValue)
        {
            targetObject.GetType().InvokeMember(targetObject,
                                                fieldName,
                                                BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty,
                                                new[] { fieldValue });
        }

        public static object InvokeMethodNonPublic(object targetObject, string methodName)
        {
            return targetObject.GetType().InvokeMember(targetObject,
                                                       methodName,
                                                       BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod);
        }

        public static object InvokeMethodPublic(object targetObject, string methodName)
        {
            return targetObject.GetType().InvokeMember(targetObject,
                                                       methodName,
                                                       BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod);
        }

        public static void SetPropertyNonPublic(object targetObject, string fieldName, object fieldValue)
        {
            targetObject.GetType().InvokeMember(targetObject,
                                                fieldName,
                                                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty,
                                                new[] { fieldValue });
        }

        /// <summary>
        /// Private extension used by every helper above; invariant culture is passed to
        /// InvokeMember for any conversion it performs.
        /// </summary>
        static object InvokeMember(this Type type, object target, string name, BindingFlags bindingFlags, object[] parameters = null)
        {
            return type.InvokeMember(name,
                                     bindingFlags,
                                     null /* binder */,
                                     target,
                                     parameters,
                                     CultureInfo.InvariantCulture);
        }
    }
}
