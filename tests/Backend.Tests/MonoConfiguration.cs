using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets the compiler emit a module initializer for net48 (the attribute is not in that framework).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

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
        [ModuleInitializer]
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
