namespace Lorronix.Applications.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Sessions {
        
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return (resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(typeof(Sessions))));
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   A string for message shown when the download failed.
        ///   Looks up a localized string similar to There was an error downloading the content..
        /// </summary>
        public static string ContentDownloadErrorItem {
            get {
                return ResourceManager.GetString("ContentDownloadErrorItem", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when the data is not downloaded.
        ///   Looks up a localized string similar to The content is not downloaded and starting the {0} may cause the application to close..
        /// </summary>
        public static string ContentNotFoundItem {
            get {
                return ResourceManager.GetString("ContentNotFoundItem", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when the download failed.
        ///   Looks up a localized string similar to Download error!.
        /// </summary>
        public static string ContentDownloadErrorSummary {
            get {
                return ResourceManager.GetString("ContentDownloadErrorSummary", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when the download failed.
        ///   Looks up a localized string similar to You will need to verify the partition or try the download process again..
        /// </summary>
        public static string ContentNotFoundSummary {
            get {
                return ResourceManager.GetString("ContentNotFoundSummary", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when the data is not downloaded.
        ///   Looks up a localized string similar to Data not found!.
        /// </summary>
        public static string ContentNotFoundTips {
            get {
                return ResourceManager.GetString("ContentNotFoundTips", Culture);
            }
        }
    }
}
