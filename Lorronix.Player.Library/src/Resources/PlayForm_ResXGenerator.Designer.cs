namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class PlayForm_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Session Options.
        /// </summary>
        public static string Title => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Session Options","Opciones de Sesión","Sesioaren aukerak");

        /// <summary>
        ///   Looks up a localized string similar to To join a session select the connection device you are going to use and add your name so that other people can recognize you in the session..
        /// </summary>
        public static string Message => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("To join a session select the connection device you are going to use and add your name so that other people can recognize you in the session.","Para unirte a una sesión selecciona el dispositivo de conexión y el nombre con el que quieres que te vean el resto de participantes.","Sesio batean parte hartzeko, aukeratu konexiorako dispositiboa eta beste parte hartzaileek ze izenekin ezagutuko zaituzten.");

        /// <summary>
        ///   Looks up a localized string similar to Name or nickname.
        /// </summary>
        public static string AvatarName => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Name or nickname","Nombre o alias","Izena edo nickname");

        /// <summary>
        ///   Looks up a localized string similar to VR Headset.
        /// </summary>
        public static string VrHeadset => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("VR Headset","Visor VR","VR Headset");

        /// <summary>
        ///   Looks up a localized string similar to Hand Tracking.
        /// </summary>
        public static string SelectHandTracker => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Hand Tracking","Hand Tracking","Hand Tracking");

        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        public static string HandTrackerDisabled => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Disabled","Deshabilitado","Desgaitua");

        /// <summary>
        ///   Looks up a localized string similar to HTC Vive Hand Tracking.
        /// </summary>
        public static string HandTrackerNative => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("HTC Vive Hand Tracking","Tracking Manual HTC Vive","Tracking HTC Vive");

        /// <summary>
        ///   Looks up a localized string similar to Ultraleap.
        /// </summary>
        public static string HandTrackerLeapMotion => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Ultraleap","Ultraleap","Ultraleap");

        /// <summary>
        ///   Looks up a localized string similar to Keyboard and mouse.
        /// </summary>
        public static string MouseKeyboard => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Keyboard and mouse","Teclado y ratón","Teklatua eta arratoia");

        /// <summary>
        ///   Looks up a localized string similar to Play.
        /// </summary>
        public static string StartSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Play","Play","Play");
    }
}
