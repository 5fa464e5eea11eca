/*
 * Converts between JSON and objects with Json.NET, using the one contract resolver chosen at
 * construction for every call. Each method builds fresh settings with the same policy: null values
 * are skipped and JSON members with no matching property are ignored instead of raising errors.
 * Stream input is read fully into a string before parsing, string input is parsed from a reader,
 * and output goes to an invariant-culture StringWriter.
 */
namespace MelvaBex.Bcl.Core.Utilities
{
    using System;
    using System.Globalization;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public class NewtonJsonSerializer : INewtonJsonSerializer
    {
        private readonly IContractResolver mContractResolver;

        public NewtonJsonSerializer()
        {
            // Without an argument, property names are camel-cased, e.g. a CompanyId property maps
            // to the JSON key companyId.
            mContractResolver = new CamelCasePropertyNamesContractResolver();
        }

        public NewtonJsonSerializer(IContractResolver contractResolver)
        {
            mContractResolver = contractResolver;
        }

        public TResponse Deserialize<TResponse>(Stream response)
            where TResponse : class
        {
            Guard.ArgumentNotNull(response, "response");
            var result = default(TResponse);
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ContractResolver = mContractResolver
            };

            // The reader starts at the stream's current position, and disposing it in the finally
            // block closes response as well, so the caller's stream can't be read again.
            var reader = new StreamReader(response);

            try
            {
                var content = reader.ReadToEnd();

                result = JsonConvert.DeserializeObject<TResponse>(content, settings);
            }
            finally
            {
                reader?.Dispose();
            }

            return result;
        }

        public TResponse Deserialize<TResponse>(string response)
            where TResponse : class
        {
            Guard.ArgumentNotNullOrEmpty(response, "response");
            var result = default(TResponse);
            var serializer = new JsonSerializer()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ContractResolver = mContractResolver
            };

            var reader = new StringReader(response);

            try
            {
                // The untyped result is cast to TResponse; a JSON null gives null.
                result = (TResponse)serializer.Deserialize(reader, typeof(TResponse));
            }
            finally
            {
                reader?.Dispose();
            }

            return result;
        }

        public string Serialize<TRequest>(TRequest request)
            where TRequest : class
        {
            Guard.ArgumentNotNull(request, "request");

            // When serializing, NullValueHandling.Ignore leaves null properties out of the JSON
            // entirely; MissingMemberHandling only affects deserialization.
            var serializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ContractResolver = mContractResolver
            };

            try
            {
                string result = null;
                using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
                {
                    using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                    {
                        serializer.Serialize(jsonTextWriter, request);
                        result = stringWriter.GetStringBuilder().ToString();
                    }
                }
                return result;
            }
            catch (JsonSerializationException ex)
            {
                // Only JsonSerializationException is wrapped, with TRequest's type name in the
                // message; other exceptions pass through unchanged.
                throw new InvalidOperationException(string.Format("Error serializing object of type {0} to JSON.", typeof(TRequest)), ex);
            }
        }
    }
}
