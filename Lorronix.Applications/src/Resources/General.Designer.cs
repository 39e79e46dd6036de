namespace Lorronix.Applications.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class General {
        
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return (resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(typeof(General))));
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   A string for &quot;Yes&quot; confirmation label.
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", Culture);
            }
        }

        /// <summary>
        ///   A string for &quot;No&quot; confirmation label.
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", Culture);
            }
        }

        /// <summary>
        ///   A string for &quot;Ok&quot; confirmation label.
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", Culture);
            }
        }

        /// <summary>
        ///   A string for &quot;Close&quot; confirmation label.
        ///   Looks up a localized string similar to Close.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", Culture);
            }
        }

        /// <summary>
        ///   A string for &quot;Cancel&quot; confirmation label.
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", Culture);
            }
        }

        /// <summary>
        ///   A string for &quot;Continue&quot; confirmation label.
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", Culture);
            }
        }

        /// <summary>
        ///   A string for message title when an error occurs.
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", Culture);
            }
        }

        /// <summary>
        ///   A string for message title when an exception occurs.
        ///   Looks up a localized string similar to Exception.
        /// </summary>
        public static string ExceptionTitle {
            get {
                return ResourceManager.GetString("ExceptionTitle", Culture);
            }
        }

        /// <summary>
        ///   A string for notifing when the initialization failed.
        ///   Looks up a localized string similar to The main window could not be initialized. Check the application for more information..
        /// </summary>
        public static string ApplicationInitializationError {
            get {
                return ResourceManager.GetString("ApplicationInitializationError", Culture);
            }
        }
    }
}
