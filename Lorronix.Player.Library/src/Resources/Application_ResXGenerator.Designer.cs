namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Application_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Closing application....
        /// </summary>
        public static string Closing => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Closing application...","Cerrando aplicación...","Aplikazioa ixten...");
    }
}
