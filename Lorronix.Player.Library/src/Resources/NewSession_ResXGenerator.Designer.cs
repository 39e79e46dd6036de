namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class NewSession_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Create new session.
        /// </summary>
        public static string NewSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Create new session","Crear nueva sesión","Sesio berria");

        /// <summary>
        ///   Looks up a localized string similar to Select an app and its associated content or scenes to create a session..
        /// </summary>
        public static string FillForm => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Select an app and its associated content or scenes to create a session.","Para poder crear una sesión, tienes que seleccionar una aplicación y sus complementos o escenas asociadas.","Sesio bat sortzeko, aukeratu aplikazioa eta bere osagarriak edo eszenak.");

        /// <summary>
        ///   Looks up a localized string similar to Select an app.
        /// </summary>
        public static string Application => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Select an app","Selecciona una aplicación","Aplikazioa");

        /// <summary>
        ///   Looks up a localized string similar to Name to search....
        /// </summary>
        public static string SearchHint => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Name to search...","Nombre a buscar...","Bilatu beharreko izena...");

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string Name => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Name","Nombre","Izena");

        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string Version => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Version","Versión","Bertsioa");

        /// <summary>
        ///   Looks up a localized string similar to Modified.
        /// </summary>
        public static string FileLastModified => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Modified","Modificado","Aldatuta");

        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        public static string FileSize => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Size","Tamaño","Tamaina");

        /// <summary>
        ///   Looks up a localized string similar to Included.
        /// </summary>
        public static string Included => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Included","Incluida","Gehituta");

        /// <summary>
        ///   Looks up a localized string similar to Lobby.
        /// </summary>
        public static string Lobby => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Lobby","Lobby","Ataria");

        /// <summary>
        ///   Looks up a localized string similar to Start session.
        /// </summary>
        public static string StartSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Start session","Comenzar sesión","Sesioa hasi");

        /// <summary>
        ///   Looks up a localized string similar to Unable to create new session.
        /// </summary>
        public static string CreateErrorTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Unable to create new session","No se puede crear una nueva sesión","Ezin da sesio berri bat hasi");

        /// <summary>
        ///   Looks up a localized string similar to Sorry, it seems the session server is not available. Please try again later..
        /// </summary>
        public static string CreateErrorContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Sorry, it seems the session server is not available. Please try again later.","Lo sentimos, parece que el servidor de sesiones no está disponible. Por favor, inténtelo de nuevo más tarde.","Sentitzen dut, sesio zerbitzaria ez dago eskuragarri. Mesedez, saiatu berriz beranduago.");

        /// <summary>
        ///   Looks up a localized string similar to There is currently an open session in progress..
        /// </summary>
        public static string InSessionWarningTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("There is currently an open session in progress.","Actualmente tienes una sesión en curso.","Sesio bat martxan dago jada.");

        /// <summary>
        ///   Looks up a localized string similar to Close the current session before creating a new one..
        /// </summary>
        public static string InSessionWarningContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Close the current session before creating a new one.","Debes cerrar la sesión actual antes de crear una nueva.","Jada sortuta dagoen sesioa itxi behar duzu berri bat sortu aurretik.");

        /// <summary>
        ///   Looks up a localized string similar to Home.
        /// </summary>
        public static string GoHome => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Home","Inicio","Hasiera");

        /// <summary>
        ///   Looks up a localized string similar to Select the scenes you want to add to the session and indicate the initial Lobby scene..
        /// </summary>
        public static string ScenesInfoTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Select the scenes you want to add to the session and indicate the initial Lobby scene.","Selecciona las escenas que deseas incorporar a la sesión e indica la escena Lobby.","Aukeratu sesioan gehituko dituzun eszenak eta aukeratu zein izango den ataria.");

        /// <summary>
        ///   Looks up a localized string similar to The SceneLoader application requires a Lobby -a default scene- to launch the session..
        /// </summary>
        public static string ScenesInfoContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The SceneLoader application requires a Lobby -a default scene- to launch the session.","La aplicación SceneLoader necesita obligatoriamente un Lobby, que representa la escena por defecto con el que arranca cada sesión.","SceneLoader aplikazioak atariko eszena bat behar du, sesioaren hasierako berezko eszena izango dena.");

        /// <summary>
        ///   Looks up a localized string similar to You do not have permissions to create sessions..
        /// </summary>
        public static string CreateSessionDisabledTooltip => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("You do not have permissions to create sessions.","No tienes permisos para crear sesiones.","Ez duzu baimenik sesioak sortzeko.");
    }
}
