using System;
using System.Reflection;
using MelvaBex.Bcl.Core.Utilities;

namespace Encode.PayslipsAPI.Enumerations
{
    public static class EnumerationExtensions
    {
        /// <summary>
        /// The Text attribute of the value's field; a value without a field of its own gives its
        /// number as text.
        /// </summary>
        public static string GetText(this CertificateSchemaType value) => Text(value);

        public static string GetText(this OperationStatus value) => Text(value);

        private static string Text(Enum value) =>
            value.GetType().GetField(value.ToString())?.GetCustomAttribute<TextAttribute>()?.Text ?? value.ToString();
    }
}
