using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Backend.Tests
{
    /// <summary>
    /// Under Mono, the first web-service client (System.Web.Services) swaps the process's configuration system
    /// for System.Web's, which in the test host no longer reads this assembly's .config: AppSettings is empty
    /// for every test after it. The swap is made once; it is made here, before any test, and undone.
    /// </summary>
    internal static class MonoWebConfiguration
    {
        [ModuleInitializer]
        internal static void KeepAppSettings()
        {
            var configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            if (Type.GetType("Mono.Runtime") == null || configSystem == null)
                return;
            var unused = ConfigurationManager.AppSettings;
            var client = configSystem.GetValue(null);
            var section = System.Web.Services.Configuration.WebServicesSection.Current;
            configSystem.SetValue(null, client);
        }
    }
}
