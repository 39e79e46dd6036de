namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Menu_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Sessions.
        /// </summary>
        public static string Sessions => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Sessions","Sesiones","Sesioak");

        /// <summary>
        ///   Looks up a localized string similar to New session.
        /// </summary>
        public static string NewSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("New session","Nueva sesión","Sesio berria");
    }
}
