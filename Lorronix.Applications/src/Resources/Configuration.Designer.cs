namespace Lorronix.Applications.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Configuration {
        
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return (resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(typeof(Configuration))));
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   A string for message shown before copy started with path and size.
        ///   Looks up a localized string similar to Carefully!
        ///Beginning copy data from: &quot;{0}&quot;, To: &quot;{1}&quot;. Data size: {2}..
        /// </summary>
        public static string CopyData {
            get {
                return ResourceManager.GetString("CopyData", Culture);
            }
        }
    }
}
