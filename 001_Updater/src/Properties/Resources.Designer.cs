namespace Updater.Properties {
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to the strings in Resources.resx
    /// (embedded as "Updater.Properties.Resources.resources").
    /// </summary>
    internal class Resources {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Updater.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>Downloading {0} version {1}... ({0} product, {1} version)</summary>
        internal static string DownloadingUpdate {
            get { return ResourceManager.GetString("DownloadingUpdate"); }
        }

        /// <summary>Could not connect to the internet...</summary>
        internal static string InternetConnectionError {
            get { return ResourceManager.GetString("InternetConnectionError"); }
        }

        /// <summary>The update failed: {0} ... from {1}. ({0} error message, {1} host)</summary>
        internal static string UpdateFailed {
            get { return ResourceManager.GetString("UpdateFailed"); }
        }
    }
}
