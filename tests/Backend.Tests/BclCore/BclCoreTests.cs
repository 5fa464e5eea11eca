using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using MelvaBex.Bcl.Core.Common;
using MelvaBex.Bcl.Core.Configuration;
using MelvaBex.Bcl.Core.Extensions;
using MelvaBex.Bcl.Core.Utilities;
using Xunit;

namespace Backend.Tests.BclCore
{
    public class BclCoreTests
    {
        public class Sample
        {
            public string FirstName { get; set; }
            public int Count { get; set; }
        }

        public class Holder
        {
            [DataMember]
            public Sample Inner { get; set; }
        }

        public class Settings
        {
            public string Name { get; set; }
            public int Port { get; set; }
            public bool Enabled { get; set; }
            public decimal Rate { get; set; }
            public Uri Endpoint { get; set; }
        }

        [Fact]
        public void JsonSerializerWritesCamelCaseAndReadsBack()
        {
            var serializer = new NewtonJsonSerializer();
            var json = serializer.Serialize(new Sample { FirstName = "Ana", Count = 2 });
            // Property names are written in camel case, so FirstName appears as "firstName".
            Assert.Contains("\"firstName\":\"Ana\"", json);
            Assert.Equal("Ana", serializer.Deserialize<Sample>(json).FirstName);
            Assert.Equal(2, serializer.Deserialize<Sample>(new MemoryStream(Encoding.UTF8.GetBytes(json))).Count);
            // An empty string is rejected with ArgumentException and a null object with
            // ArgumentNullException. xUnit's Throws wants the exact type, so a subtype would fail
            // here.
            Assert.Throws<ArgumentException>(() => serializer.Deserialize<Sample>(""));
            Assert.Throws<ArgumentNullException>(() => serializer.Serialize<Sample>(null));
        }

        [Fact]
        public void PropertyPathsAndQueryValuesAreReadByName()
        {
            // Inner's data member takes the property's name; Sample's properties have no DataMember.
            Assert.Equal(2, ReflectionTools.GetPropertyInfoList(typeof(Holder), "Inner.FirstName", true).Count);
            // Path segments match case-sensitively. "inner" finds no property and gives null, not
            // an empty list.
            Assert.Null(ReflectionTools.GetPropertyInfoList(typeof(Holder), "inner.FirstName", true));
            var query = System.Web.HttpUtility.ParseQueryString("a=1&a=2&flag");
            // Only the first value of a repeated key is kept. "flag" has no "=", so
            // ParseQueryString files it under a null key, and it is left out.
            Assert.Equal(new Dictionary<string, string> { { "a", "1" } }, query.AsDictionaryTakingOneValuePerKey());
        }

        [Fact]
        public void SettingsInitializerBindsTheFirstMapThatHoldsAKey()
        {
            var initializer = new ProductSettingsInitializer();
            var settings = new Settings();
            // "name" in lower case still binds Name, so keys match ignoring case.
            var first = initializer.ConvertSettings(new NameValueCollection { { "name", "svc" }, { "Port", "8080" } });
            var second = new Dictionary<string, string> { { "Port", "1" }, { "Enabled", "true" }, { "Rate", "1.5" }, { "Endpoint", "http://127.0.0.1/x" } };
            // Port is in both maps and the first map wins (8080, not 1). Enabled, Rate and
            // Endpoint are only in the second.
            initializer.Initialize(settings, new[] { first, second });
            Assert.Equal("svc", settings.Name);
            Assert.Equal(8080, settings.Port);
            Assert.True(settings.Enabled);
            Assert.Equal(1.5m, settings.Rate);
            Assert.Equal("/x", settings.Endpoint.AbsolutePath);
            // A value that does not convert to the property's type throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => initializer.Initialize(settings, new[] { new Dictionary<string, string> { { "Port", "eighty" } } }));
            Assert.Throws<ArgumentException>(() => initializer.Initialize(settings, new IDictionary<string, string>[] { null }));
        }

        [Fact]
        public void ConfigurationReaderReadsADictionarySection()
        {
            var xml = "<configuration><productSettings><add key=\"Name\" value=\"svc\" /><add key=\"Port\" value=\"9\" /></productSettings></configuration>";
            var map = ConfigurationReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "productSettings");
            // Section keys are looked up ignoring case. A missing section gives null.
            Assert.Equal("svc", map["name"]);
            Assert.Equal("9", map["PORT"]);
            Assert.Null(ConfigurationReader.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "missing"));
        }

        [Fact]
        public void DatesAreWrittenAndReadInUtc()
        {
            // An Unspecified kind is taken as UTC and written with seven fraction digits and a
            // "Z".
            var text = DateTimeUtilities.FormatAsDateTime(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Unspecified));
            Assert.Equal("2024-05-06T07:08:09.0000000Z", text);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), DateTimeUtilities.ConvertToDateTime(text));
            // An offset is converted to UTC: 10:00 at +02:00 is 08:00.
            Assert.Equal(8, DateTimeUtilities.ConvertToDateTime("2024-05-06T10:00:00+02:00").Value.Hour);
            Assert.Equal("2024-05-06", DateTimeUtilities.FormatAsDate(new DateTime(2024, 5, 6)));
            // Only the ISO form counts as a date.
            Assert.False(DateTimeUtilities.IsValidDate("06/05/2024"));
            // DateTime.Now has Kind Local, which is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => DateTimeUtilities.FormatAsDateTime(DateTime.Now));
        }

        [Fact]
        public void FormattingIgnoresTheThreadCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // es-AR writes 1.5 as "1,5" and would read "2.25" as 225, so these results show
                // the thread culture is ignored.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-AR");
                Assert.Equal("1.5 x", InvariantCulture.Format("{0} {1}", 1.5, "x"));
                Assert.Equal(2.25m, InvariantCulture.ToDecimal("2.25"));
                Assert.Equal("a-b", StringFormatter.Format("{0}-{1}", "a", "b"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
