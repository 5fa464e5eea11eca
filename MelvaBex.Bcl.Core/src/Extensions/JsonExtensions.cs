/*
 * Serializes and deserializes objects with Newtonsoft.Json using a serializer with default
 * settings, and converts a JRaw holding raw JSON text into a typed object, returning the default
 * value on any failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvaBex.Bcl.Core.Extensions
{
    public static class JsonExtensions
    {
        public static string ToJsonString(this object value)
        {
            var serializer = new JsonSerializer();

            string json;
            // The writer uses the invariant culture so that formatting does not follow the current
            // thread's culture.
            using(var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            using(var jsonTextWriter = new JsonTextWriter(stringWriter))
            {
                serializer.Serialize(jsonTextWriter, value);
                json = stringWriter.GetStringBuilder().ToString();
            }
            return json;
        }

        public static T FromJsonString<T>(this string value) where T : new()
        {
            // Null or empty input returns default(T) without parsing, which is null for reference
            // types.
            if(string.IsNullOrEmpty(value))
            {
                return default(T);
            }

            var serializer = new JsonSerializer();

            T obj;
            using(var stringReader = new StringReader(value))
            using(var jsonTextReader = new JsonTextReader(stringReader))
            {
                obj = (T)serializer.Deserialize(jsonTextReader, typeof(T));
            }
            return obj;
        }

        /// <summary>
        /// Any exception, including one from a null source or invalid JSON, is caught and gives
        /// default(T). A failure therefore looks the same as valid JSON "null".
        /// </summary>
        public static T ConvertJRawToType<T>(this JRaw source) where T : new()
        {
            try
            {
                var jsonValue = Convert.ToString(source.Value, CultureInfo.CurrentCulture);
                return JsonConvert.DeserializeObject<T>(jsonValue);
            }
            catch(Exception)
            {
                return default(T);
            }
        }
    }
}
