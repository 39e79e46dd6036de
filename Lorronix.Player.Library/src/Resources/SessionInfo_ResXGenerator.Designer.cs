namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class SessionInfo_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Started.
        /// </summary>
        public static string Started => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Started","Comenzada","Hasita");

        /// <summary>
        ///   Looks up a localized string similar to Hello! You have joined a session.
        /// </summary>
        public static string Joined => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Hello! You have joined a session","¡Hola! Te has unido a una sesión","Kaixo! Sesio batean sartu zara");

        /// <summary>
        ///   Looks up a localized string similar to Session ID:.
        /// </summary>
        public static string SessionId => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Session ID:","ID sesión:","Sesioaren ID:");

        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string Stop => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Stop","Stop","Stop");

        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        public static string Play => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Play","Play","Play");

        /// <summary>
        ///   Looks up a localized string similar to Leave session.
        /// </summary>
        public static string LeaveSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Leave session","Abandonar sesión","Sesiotik atera");

        /// <summary>
        ///   Looks up a localized string similar to Stop session.
        /// </summary>
        public static string StopSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Stop session","Finalizar sesión","Sesioa bukatu");

        /// <summary>
        ///   Looks up a localized string similar to Select device.
        /// </summary>
        public static string SelectDevice => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Select device","Selecciona un dispositivo","Aukeratu dispositibo bat");

        /// <summary>
        ///   Looks up a localized string similar to No (Mouse and keyboard).
        /// </summary>
        public static string NoMouseKeyboard => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("No (Mouse and keyboard)","No (Ratón y teclado)","Ez (Arratoia eta teklatua)");

        /// <summary>
        ///   Looks up a localized string similar to Are you going to use some VR headset?.
        /// </summary>
        public static string VrHeadsetQuestion => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Are you going to use some VR headset?","¿Vas a utilizar algún dispositivo de RV?","Errealitate birtualeko gailuren bat erabiliko duzu?");

        /// <summary>
        ///   Looks up a localized string similar to Do you want to stop the session and remove it?.
        /// </summary>
        public static string StopSessionConfirmation => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Do you want to stop the session and remove it?","¿Quieres parar la sesión y eliminarla?","Sesioa gelditu eta ezabatu nahi duzu?");
    }
}
