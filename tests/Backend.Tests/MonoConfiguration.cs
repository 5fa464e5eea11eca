using System;
using System.Configuration;
using System.Reflection;

// Test classes share process-wide state (the configuration system below, log4net, the registry key of the
// sign-in singleton): they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// Under Mono, the first use of System.Web's configuration (building a web-service client, HttpRuntime ...)
    /// replaces the process's configuration system once, after which ConfigurationManager.AppSettings no longer
    /// reads this assembly's config file (mono/mono#20205). Before any test runs, that switch is made to happen and
    /// the original system is put back, so every part reads the test settings whatever ran before it.
    /// </summary>
    internal static class MonoConfiguration
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepAppSettings()
        {
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            if (Type.GetType("Mono.Runtime") == null || field == null)
                return;
            _ = ConfigurationManager.AppSettings;
            var original = field.GetValue(null);
            _ = System.Web.HttpRuntime.AppDomainAppVirtualPath;
            field.SetValue(null, original);
        }
    }
}
