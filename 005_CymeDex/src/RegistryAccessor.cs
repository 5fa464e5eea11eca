using Microsoft.Win32;

namespace CymeDex
{
    /// <summary>
    /// String values under HKEY_CURRENT_USER\RootRegistryKey.
    /// </summary>
    public static class RegistryAccessor
    {
        public static string RootRegistryKey { get; set; } = @"Software\CymeDex";

        /// <summary>
        /// Null when the key or the value is absent.
        /// </summary>
        public static string ReadFromRegistry(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RootRegistryKey))
            {
                return key?.GetValue(name) as string;
            }
        }

        public static void WriteToRegistry(string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RootRegistryKey))
            {
                key.SetValue(name, value);
            }
        }

        public static void RemoveFromRegistry(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RootRegistryKey, true))
            {
                key?.DeleteValue(name, false);
            }
        }
    }
}
