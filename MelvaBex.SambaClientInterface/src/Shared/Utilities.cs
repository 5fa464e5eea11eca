using System;
using System.Linq;
using System.Net.Http;

namespace MelvaBex.SambaClientInterface.Shared
{
    public static class Utilities
    {
        /// <summary>
        /// Only create, update and delete map to a method; every other operation returns null.
        /// </summary>
        public static HttpMethod GetServiceMethod(Enumerations.OperationType xOperationType)
        {
            switch (xOperationType)
            {
                case Enumerations.OperationType.Create:
                    return HttpMethod.Post;
                case Enumerations.OperationType.Update:
                    return HttpMethod.Put;
                case Enumerations.OperationType.Delete:
                    return HttpMethod.Delete;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets an Attribute on an enum field value
        /// </summary>
        /// <typeparam name="TAttribute">The type of the attribute you want to retrieve</typeparam>
        /// <param name="value">The enum value</param>
        public static TAttribute GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
        {
            var enumType = value.GetType();
            var name = Enum.GetName(enumType, value);
            // Returns null when the member lacks the attribute, and throws when it has more than
            // one; name is null for undefined enum values.
            return enumType.GetField(name).GetCustomAttributes(false).OfType<TAttribute>().SingleOrDefault();
        }
    }
}
