namespace Lorronix.Applications.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Identity {
        
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return (resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(typeof(Identity))));
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   A string for title message in login window.
        ///   Looks up a localized string similar to Login required.
        /// </summary>
        public static string LoginTitle {
            get {
                return ResourceManager.GetString("LoginTitle", Culture);
            }
        }

        /// <summary>
        ///   A string for message shown when login of an user failed.
        ///   Looks up a localized string similar to These credentials do not match our records..
        /// </summary>
        public static string UnknownLoginError {
            get {
                return ResourceManager.GetString("UnknownLoginError", Culture);
            }
        }

        /// <summary>
        ///   A string for menu item label from logout user.
        ///   Looks up a localized string similar to Logout.
        /// </summary>
        public static string LogoutLabel {
            get {
                return ResourceManager.GetString("LogoutLabel", Culture);
            }
        }

        /// <summary>
        ///   A string for title of session ending.
        ///   Looks up a localized string similar to Logout.
        /// </summary>
        public static string LogoutTitle {
            get {
                return ResourceManager.GetString("LogoutTitle", Culture);
            }
        }
    }
}
