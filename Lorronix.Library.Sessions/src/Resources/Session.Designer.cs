namespace Lorronix.Library.Sessions.Resources
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal static class Session {
                
        private static global::System.Resources.ResourceManager s_resourceManager;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return s_resourceManager ?? (s_resourceManager = new global::System.Resources.ResourceManager(typeof(Session)));
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull(nameof(defaultValue))]
        internal static string GetResourceString(string resourceKey, string? defaultValue = null) =>
                        ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        
        /// <summary>
        ///   Looks up a localized string similar to Scenes cannot have duplicated names..
        /// </summary>
        public static string CreateSessionErrorDuplicatedScenes {
            get {
                return GetResourceString("CreateSessionErrorDuplicatedScenes");
            }
        }
    }
}
