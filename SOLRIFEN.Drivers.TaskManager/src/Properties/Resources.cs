/*
 * Exposes the TaskManager.Properties.Resources table as static members: seven strings looked up by
 * key on each read, and one Icon read through GetObject. All of them share a lazily created
 * ResourceManager and one static culture, where null means the thread's current UI culture.
 */
namespace TaskManager.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings and the icon of Resources.resx, in the shape the
    /// resource generator writes.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    // Built on the first read. If the base name does not match the embedded table,
                    // every later lookup throws MissingManifestResourceException.
                    resourceMan = new ResourceManager("TaskManager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ApplicationName => ResourceManager.GetString("ApplicationName", resourceCulture);

        internal static string Exit => ResourceManager.GetString("Exit", resourceCulture);

        internal static string ExitPrompt => ResourceManager.GetString("ExitPrompt", resourceCulture);

        internal static string ForceExitPrompt => ResourceManager.GetString("ForceExitPrompt", resourceCulture);

        internal static string NotifyIconUpdateAvailable => ResourceManager.GetString("NotifyIconUpdateAvailable", resourceCulture);

        internal static string OpenLocalDocuments => ResourceManager.GetString("OpenLocalDocuments", resourceCulture);

        internal static string UpdateNow => ResourceManager.GetString("UpdateNow", resourceCulture);

        /// <summary>
        /// GetObject returns the stored object, and the cast requires it to be an Icon. A missing
        /// key yields null, which the cast passes through.
        /// </summary>
        internal static Icon updateLogo => (Icon)ResourceManager.GetObject("updateLogo", resourceCulture);
    }
}
