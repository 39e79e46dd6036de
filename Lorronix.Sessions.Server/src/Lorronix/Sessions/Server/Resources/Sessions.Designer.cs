namespace Lorronix.Sessions.Server.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Sessions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorronix.Sessions.Server.Resources.Sessions", typeof(Sessions).Assembly);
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
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.String.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string? defaultValue = null) =>
                ResourceManager.GetString(resourceKey, resourceCulture) ?? defaultValue;

        public static string SessionJoinNotFoundTitle {
            get {
                return GetResourceString("SessionJoinNotFoundTitle");
            }
        }
        
        public static string SessionJoinNotFound {
            get {
                return GetResourceString("SessionJoinNotFound");
            }
        }
        
        public static string SessionDeleteErrorTitle {
            get {
                return GetResourceString("SessionDeleteErrorTitle");
            }
        }
        
        public static string SessionDeleteError {
            get {
                return GetResourceString("SessionDeleteError");
            }
        }
        
        public static string SessionUpdateErrorTitle {
            get {
                return GetResourceString("SessionUpdateErrorTitle");
            }
        }
        
        public static string SessionUpdateError {
            get {
                return GetResourceString("SessionUpdateError");
            }
        }
        
        public static string SessionCreateDuplicatedSessionIdTitle {
            get {
                return GetResourceString("SessionCreateDuplicatedSessionIdTitle");
            }
        }
        
        public static string SessionCreateDuplicatedSessionId {
            get {
                return GetResourceString("SessionCreateDuplicatedSessionId");
            }
        }
    }
}
