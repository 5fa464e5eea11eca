/*
 * Fills the properties of a settings object from an ordered list of string maps, and offers
 * helpers that build such maps. Initialize looks up each property by name in the maps, taking the
 * first map that has it. Failing that, it uses a '+'-prefixed key whose value goes through
 * SecretProperty.Decrypt. The chosen string is converted by the virtual ParsePropertyValue and
 * assigned by reflection.
 */
using Cobalt.Infrastructure.cmdbSecret;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Globalization;

namespace MelvaBex.Bcl.Core.Configuration
{
    public class ProductSettingsInitializer
    {
        /// <summary>
        /// Give the priority of internetwork IP version 4 address to the current machine.
        /// </summary>
        /// <returns></returns>
        public static IPAddress RetrieveIPVersion4AddressForThisMachine()
        {
            // An empty host name yields the local machine's addresses; FirstOrDefault gives null
            // when none of them is IPv4.
            IPAddress[] addresses = Dns.GetHostAddresses(string.Empty);

            return addresses.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
        }

        public void Initialize(object productSettings, IEnumerable<IDictionary<string, string>> settingsHierarchy)
        {
            if (settingsHierarchy == null)
            {
                throw new ArgumentNullException("settingsHierarchy");
            }
            // Materializing the sequence enumerates it only once and lets every map be checked for
            // null before any property is set.
            IDictionary<string, string>[] mapList = settingsHierarchy.ToArray();
            if (mapList.Any(map => map == null))
            {
                throw new ArgumentException("One of the settings maps is null.", "settingsHierarchy");
            }

            Type productSettingType = productSettings.GetType();
            var properties = productSettingType.GetProperties(BindingFlags.Instance |
                                                               BindingFlags.Public |
                                                               BindingFlags.NonPublic |
                                                               BindingFlags.SetProperty);

            foreach (PropertyInfo property in properties)
            {
                // Earlier maps win: with [overrides, defaults] both holding Timeout, the overrides
                // value is used. Lookup follows each map's own comparer. Every map is searched for
                // the plain name before any map is searched for the '+' name, so a plain key in a
                // later map beats an encrypted key in an earlier one.
                IDictionary<string, string> map = mapList.FirstOrDefault(map_ => (map_ != null) && map_.ContainsKey(property.Name));
                if (map != null)
                {
                    SetProductSetting(productSettings, property, map[property.Name]);
                }
                else
                {
                    // Specify encrypted keys with a + prefix.
                    string nameOfEncryptedProperty = "+" + property.Name;
                    map = mapList.FirstOrDefault(map_ => (map_ != null) && map_.ContainsKey(nameOfEncryptedProperty));
                    if (map != null)
                    {
                        // Decrypt receives the prefixed key and the stored value, and its result
                        // is then parsed like any plain value.
                        SetProductSetting(productSettings, property, SecretProperty.Decrypt(nameOfEncryptedProperty, map[nameOfEncryptedProperty]));
                    }
                }
            }
        }

        /// <summary>
        /// Reads platform settings into a map.
        /// </summary>
        /// <returns>A sorted case-insensitive dictionary representing the settings.</returns>
        public IDictionary<string, string> RetrievePlatformSettings(Assembly assembly)
        {
            // Specify LogicalName for embedded resource in .csproj.
            string resourceName = assembly.GetName().Name + ".platformsettings.config"; 
            // GetManifestResourceStream returns null when the resource is missing; so are the settings then.
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                // The productSettings section is read from a resource named after the assembly,
                // e.g. Foo.Core.platformsettings.config for assembly Foo.Core; the stream is
                // disposed once it has been read.
                return stream == null ? null : ConfigurationReader.Load(stream, "productSettings");
            }
        }

        public IDictionary<string, string> ConvertSettings(NameValueCollection appSettings, Func<string, string> selector = null)
        {
            var settings = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in appSettings.Keys)
            {
                // When a selector is given, it transforms each raw value before storage; passing
                // PerformHostSubstitutions would expand [localhost] in every setting.
                string value = selector != null ? selector(appSettings[key]) : appSettings[key];
                settings.Add(key, value);
            }
            return settings;
        }

        public string PerformHostSubstitutions(string sourceHost)
        {
            if (sourceHost != null && sourceHost.Contains("[localhost]"))
            {
                IPAddress address = ProductSettingsInitializer.RetrieveIPVersion4AddressForThisMachine();
                return sourceHost.Replace("[localhost]", address.ToString());
            }
            else
            {
                return sourceHost;
            }
        }

        /// <summary>
        /// bool accepts True or false in any case but not 1. int and decimal use invariant rules,
        /// so 2.5 is a valid decimal and 1,000 is not a valid int. Other types get the string
        /// unchanged, and overriding this method adds conversions.
        /// </summary>
        protected virtual object ParsePropertyValue(Type propertyType, string value)
        {
            if (propertyType == typeof(bool))
            {
                return bool.Parse(value);
            }
            else if (propertyType == typeof(int))
            {
                return int.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (propertyType == typeof(decimal))
            {
                return decimal.Parse(value, CultureInfo.InvariantCulture);
            }
            if (propertyType == typeof(Uri))
            {
                return new Uri(value);
            }
            else
            {
                return value;
            }
        }

        private void SetProductSetting(object productSettings, PropertyInfo property, string value)
        {
            object propertyValue;
            try
            {
                propertyValue = ParsePropertyValue(property.PropertyType, value);
            }
            catch (Exception ex)
            {
                // Any parse failure is rethrown as ArgumentOutOfRangeException naming the property
                // and its type, with the original exception kept as the inner one.
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Failed to parse the value of property {0} as type {1}", property.Name, property.PropertyType.Name), ex);
            }

            property.SetValue(productSettings, propertyValue, null);
        }
    }
}
