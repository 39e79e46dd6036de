namespace Lorronix.Applications.Wpf.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class General {

        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorronix.Applications.Wpf.Resources.General", typeof(General).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get;
            set;
        }

        /// <summary>
        ///   Looks up a resource string, falling back to the given default value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   Returns the formatted resource string Loading application....
        /// </summary>
        public static string LoadingApplication {
            get {
                return GetResourceString("LoadingApplication");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Logging out....
        /// </summary>
        public static string LogoutApplication {
            get {
                return GetResourceString("LogoutApplication");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Closing application....
        /// </summary>
        public static string ClosingApplication {
            get {
                return GetResourceString("ClosingApplication");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Confirmation.
        /// </summary>
        public static string ApplicationExitConfirmationTitle {
            get {
                return GetResourceString("ApplicationExitConfirmationTitle");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string An application session is in progress.
        /// Closing now will terminate the current session and any unsaved progress.
        /// Do you want to proceed?.
        /// </summary>
        public static string ApplicationExitConfirmationMessage {
            get {
                return GetResourceString("ApplicationExitConfirmationMessage");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Service.
        /// </summary>
        public static string NetworkService {
            get {
                return GetResourceString("NetworkService");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Latency.
        /// </summary>
        public static string NetworkServiceLatency {
            get {
                return GetResourceString("NetworkServiceLatency");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Packet Loss.
        /// </summary>
        public static string NetworkServicePackageLoss {
            get {
                return GetResourceString("NetworkServicePackageLoss");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Language.
        /// </summary>
        public static string Language {
            get {
                return GetResourceString("Language");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string This action is disabled while an active session is in progress..
        /// </summary>
        public static string ActionDisabledWhileInSession {
            get {
                return GetResourceString("ActionDisabledWhileInSession");
            }
        }
    }
}
