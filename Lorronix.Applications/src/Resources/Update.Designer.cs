namespace Lorronix.Applications.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Update {
        
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return (resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(typeof(Update))));
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   A string for message shown during the checking update process.
        ///   Looks up a localized string similar to Checking for updates....
        /// </summary>
        public static string CheckingVersion {
            get {
                return ResourceManager.GetString("CheckingVersion", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when there is no new version.
        ///   Looks up a localized string similar to You already have the latest version..
        /// </summary>
        public static string NoVersionFound {
            get {
                return ResourceManager.GetString("NoVersionFound", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when a new update is available.
        ///   Looks up a localized string similar to There is an update available!.
        /// </summary>
        public static string NewVersionFound {
            get {
                return ResourceManager.GetString("NewVersionFound", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when we need user confirmation to start the installation. $1 is the application name and $2 the version number..
        ///   Looks up a localized string similar to {0} {1} has been downloaded and is ready to use! Would you like to install it and relaunch {0} now? You will lose any unsaved changes in {0}..
        /// </summary>
        public static string NewVersionDownloaded {
            get {
                return ResourceManager.GetString("NewVersionDownloaded", Culture);
            }
        }
    }
}
