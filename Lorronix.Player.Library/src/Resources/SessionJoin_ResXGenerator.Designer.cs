namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class SessionJoin_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Join a session.
        /// </summary>
        public static string JoinSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Join a session","Unirse a una sesión","Sesio batean parte hartu");

        /// <summary>
        ///   Looks up a localized string similar to Insert a specific session ID.
        /// </summary>
        public static string InsertId => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Insert a specific session ID","Escribe el ID de sesión específico","Idatzi sesioaren identifikatzailea");

        /// <summary>
        ///   Looks up a localized string similar to Join.
        /// </summary>
        public static string JoinToSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Join","Unirse","Parte hartu");
    }
}
