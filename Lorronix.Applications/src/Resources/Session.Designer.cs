namespace Lorronix.Applications.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Session {
        
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return (resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(typeof(Session))));
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   A string to notify an error while creating the session.
        ///   Looks up a localized string similar to An error occurred while trying to create the session..
        /// </summary>
        public static string CreateSessionError {
            get {
                return ResourceManager.GetString("CreateSessionError", Culture);
            }
        }

        /// <summary>
        ///   A string for confirmation text before stop the current session.
        ///   Looks up a localized string similar to Do you want to stop the current session?.
        /// </summary>
        public static string StopSessionConfirmation {
            get {
                return ResourceManager.GetString("StopSessionConfirmation", Culture);
            }
        }
    }
}
