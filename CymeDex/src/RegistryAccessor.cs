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
        /// Held while the root key is open, as Mono's registry drops a key opened on two threads at
        /// once and RegistryChangeWatcher reads it on a timer thread. AuthorizationSingleton also
        /// holds it while it sets or reloads the token.
        /// </summary>
        public static readonly object Sync = new object();

        /// <summary>
        /// Null when the key or the value is absent.
        /// </summary>
        public static string ReadFromRegistry(string name)
        {
            lock (Sync)
            using (var key = Registry.CurrentUser.OpenSubKey(RootRegistryKey))
            {
                return key?.GetValue(name) as string;
            }
        }

        public static void WriteToRegistry(string name, string value)
        {
            lock (Sync)
            using (var key = Registry.CurrentUser.CreateSubKey(RootRegistryKey))
            {
                key.SetValue(name, value);
            }
        }

        public static void RemoveFromRegistry(string name)
        {
            lock (Sync)
            using (var key = Registry.CurrentUser.OpenSubKey(RootRegistryKey, true))
            {
                key?.DeleteValue(name, false);
            }
        }
    }
}
