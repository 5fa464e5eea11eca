using System;
using System.IO;
using System.Xml;
using log4net;
using log4net.Config;

namespace Backend.Tests
{
    /// <summary>Configures log4net as a host's configuration file would; tests that do so share one collection.</summary>
    public static class Log4NetConfig
    {
        public static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"), name);

        public static void Configure(string innerXml)
        {
            LogManager.ResetConfiguration();
            var doc = new XmlDocument();
            doc.LoadXml("<log4net>" + innerXml + "</log4net>");
            XmlConfigurator.Configure(doc.DocumentElement);
        }

        /// <summary>A file appender writing through the given layout (and filters) for the logger App.</summary>
        public static string ConfigureFile(string layoutXml, string filtersXml = "", string logger = "App")
        {
            var path = TempFile("app.log");
            Configure($@"<appender name=""file"" type=""log4net.Appender.FileAppender""><file value=""{path}"" /><lockingModel type=""log4net.Appender.FileAppender+MinimalLock"" />{layoutXml}{filtersXml}</appender>
                <logger name=""{logger}""><level value=""ALL"" /><appender-ref ref=""file"" /></logger>");
            return path;
        }

        public static string Read(string path)
        {
            LogManager.ShutdownRepository();
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
