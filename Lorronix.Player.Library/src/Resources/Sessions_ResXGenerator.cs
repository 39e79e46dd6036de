namespace Lorronix.Player.Library.Resources
{
    ///<summary>
    /// ResXGenerator for localized string. Do not modify this class.
    ///</summary>
    internal static class Sessions_ResXGenerator
    {
        //*-> Name="NewSession", Key="Sessions_NewSession", DefaultValue="New session", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Nueva sesión", Language="eu-ES", LanguageValue="Sesio berria"
        ///<summary>
        /// New session
        ///</summary>
        public static string NewSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("New session", "Nueva sesión", "Sesio berria");

        //*-> Name="SessionList", Key="Sessions_SessionList", DefaultValue="Session list", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Listado de sesiones", Language="eu-ES", LanguageValue="Sesio zerrenda"
        ///<summary>
        /// Session list
        ///</summary>
        public static string SessionList => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Session list", "Listado de sesiones", "Sesio zerrenda");

        //*-> Name="JoinSession", Key="Sessions_JoinSession", DefaultValue="Join session", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Unirse a la sesión", Language="eu-ES", LanguageValue="Sesioan parte hartu"
        ///<summary>
        /// Join session
        ///</summary>
        public static string JoinSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Join session", "Unirse a la sesión", "Sesioan parte hartu");

        //*-> Name="LoadingSessions", Key="Sessions_LoadingSessions", DefaultValue="Loading sessions...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Cargando sesiones...", Language="eu-ES", LanguageValue="Sesioa kargatzen..."
        ///<summary>
        /// Loading sessions...
        ///</summary>
        public static string LoadingSessions => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Loading sessions...", "Cargando sesiones...", "Sesioa kargatzen...");

        //*-> Name="CreatingSession", Key="Sessions_CreatingSession", DefaultValue="Creating session...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Creando la sesión...", Language="eu-ES", LanguageValue="Sesioa sortzen..."
        ///<summary>
        /// Creating session...
        ///</summary>
        public static string CreatingSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Creating session...", "Creando la sesión...", "Sesioa sortzen...");

        //*-> Name="JoiningSession", Key="Sessions_JoiningSession", DefaultValue="Joining session...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Uniéndose a la sesión...", Language="eu-ES", LanguageValue="Sesioan sartzen..."
        ///<summary>
        /// Joining session...
        ///</summary>
        public static string JoiningSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Joining session...", "Uniéndose a la sesión...", "Sesioan sartzen...");

        //*-> Name="StoppingSession", Key="Sessions_StoppingSession", DefaultValue="Stopping session...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Parando la sesión...", Language="eu-ES", LanguageValue="Sesioa gelditzen..."
        ///<summary>
        /// Stopping session...
        ///</summary>
        public static string StoppingSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Stopping session...", "Parando la sesión...", "Sesioa gelditzen...");

        //*-> Name="LeavingSession", Key="Sessions_LeavingSession", DefaultValue="Leaving session...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Saliendo de la sesión...", Language="eu-ES", LanguageValue="Sesiotik ateratzen..."
        ///<summary>
        /// Leaving session...
        ///</summary>
        public static string LeavingSession => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Leaving session...", "Saliendo de la sesión...", "Sesiotik ateratzen...");

        //*-> Name="CheckingUpdateContent", Key="Sessions_CheckingUpdateContent", DefaultValue="Checking session content...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Comprobando contenido de sesión...", Language="eu-ES", LanguageValue="Sesioaren edukia egiaztatzen..."
        ///<summary>
        /// Checking session content...
        ///</summary>
        public static string CheckingUpdateContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Checking session content...", "Comprobando contenido de sesión...", "Sesioaren edukia egiaztatzen...");

        //*-> Name="UpdatingContent", Key="Sessions_UpdatingContent", DefaultValue="Updating content...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Actualizando el contenido...", Language="eu-ES", LanguageValue="Edukia eguneratzen..."
        ///<summary>
        /// Updating content...
        ///</summary>
        public static string UpdatingContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Updating content...", "Actualizando el contenido...", "Edukia eguneratzen...");

        //*-> Name="DownloadingContent", Key="Sessions_DownloadingContent", DefaultValue="Downloading {0} ({1}/{2}) : {3}%", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Descargando {0} ({1}/{2}) : {3}%", Language="eu-ES", LanguageValue="{0} Deskargatzen ({1}/{2}) : {3}%"
        ///<summary>
        /// Downloading {0} ({1}/{2}) : {3}%
        ///</summary>
        public static string DownloadingContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Downloading {0} ({1}/{2}) : {3}%", "Descargando {0} ({1}/{2}) : {3}%", "{0} Deskargatzen ({1}/{2}) : {3}%");

        //*-> Name="SessionListJoin", Key="Sessions_SessionListJoin", DefaultValue="List of sessions to join", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Listado de sesiones a las que unirse", Language="eu-ES", LanguageValue="Parte hartzeko sesioen zerrenda"
        ///<summary>
        /// List of sessions to join
        ///</summary>
        public static string SessionListJoin => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("List of sessions to join", "Listado de sesiones a las que unirse", "Parte hartzeko sesioen zerrenda");

        //*-> Name="DuplicatedSceneIdentifiersTitle", Key="Sessions_DuplicatedSceneIdentifiersTitle", DefaultValue="Duplicate scene identifiers", ModelType="Lorronix.Player.Library.Scenes.SessionScenesService, net7.0", Language="es-ES", LanguageValue="Identificadores de escena duplicados", Language="eu-ES", LanguageValue="Eszena identifikatzaileak bikoiztuta"
        ///<summary>
        /// Duplicate scene identifiers
        ///</summary>
        public static string DuplicatedSceneIdentifiersTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Duplicate scene identifiers", "Identificadores de escena duplicados", "Eszena identifikatzaileak bikoiztuta");

        //*-> Name="DuplicatedSceneIdentifiersContent", Key="Sessions_DuplicatedSceneIdentifiersContent", DefaultValue="You are trying to join a session that contains scenes with duplicate identifiers. The incompatible scenes are:\n\n{0}", ModelType="Lorronix.Player.Library.Scenes.SessionScenesService, net7.0", Language="es-ES", LanguageValue="Estás intentando unirte una sesion que contiene escenas con identificadores duplicados. Las escenas incompatibles son:\n\n{0}", Language="eu-ES", LanguageValue="Identifikatzaileak bikoiztuta dituzten eszenadun sesioan sartzen saiatzen ari zara. Bateraezinak diren eszenak hurrengoak dira:\n\n{0}"
        ///<summary>
        /// You are trying to join a session that contains scenes with duplicate identifiers. The incompatible scenes are:
        /// 
        /// {0}
        ///</summary>
        public static string DuplicatedSceneIdentifiersContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("You are trying to join a session that contains scenes with duplicate identifiers. The incompatible scenes are:\n\n{0}", "Estás intentando unirte una sesion que contiene escenas con identificadores duplicados. Las escenas incompatibles son:\n\n{0}", "Identifikatzaileak bikoiztuta dituzten eszenadun sesioan sartzen saiatzen ari zara. Bateraezinak diren eszenak hurrengoak dira:\n\n{0}");

        //*-> Name="DuplicatedApplicationIdentifiersTitle", Key="Sessions_DuplicatedApplicationIdentifiersTitle", DefaultValue="Duplicate application identifiers", ModelType="Lorronix.Player.Library.Scenes.SessionScenesService, net7.0", Language="es-ES", LanguageValue="Identificadores de aplicación duplicados", Language="eu-ES", LanguageValue="Aplikazio identifikatzaileak bikoiztuta"
        ///<summary>
        /// Duplicate application identifiers
        ///</summary>
        public static string DuplicatedApplicationIdentifiersTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Duplicate application identifiers", "Identificadores de aplicación duplicados", "Aplikazio identifikatzaileak bikoiztuta");

        //*-> Name="DuplicatedApplicationIdentifiersContent", Key="Sessions_DuplicatedApplicationIdentifiersContent", DefaultValue="You are trying to join a session that contains applications with duplicate identifiers. The incompatible applications are:\n\n{0}", ModelType="Lorronix.Player.Library.Scenes.SessionScenesService, net7.0", Language="es-ES", LanguageValue="Estás intentando unirte una sesion que contiene aplicaciones con identificadores duplicados. Las aplicaciones incompatibles son:\n\n{0}", Language="eu-ES", LanguageValue="Identifikatzaileak bikoiztuta dituzten aplikazio duen sesioan sartzen saiatzen ari zara. Bateraezinak diren aplikazioak hurrengoak dira:\n\n{0}"
        ///<summary>
        /// You are trying to join a session that contains applications with duplicate identifiers. The incompatible applications are:
        /// 
        /// {0}
        ///</summary>
        public static string DuplicatedApplicationIdentifiersContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("You are trying to join a session that contains applications with duplicate identifiers. The incompatible applications are:\n\n{0}", "Estás intentando unirte una sesion que contiene aplicaciones con identificadores duplicados. Las aplicaciones incompatibles son:\n\n{0}", "Identifikatzaileak bikoiztuta dituzten aplikazio duen sesioan sartzen saiatzen ari zara. Bateraezinak diren aplikazioak hurrengoak dira:\n\n{0}");

        //*-> Name="InvalidContent", Key="Sessions_InvalidContent", DefaultValue="Failed to join session. The content is no longer available.", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="No se ha podido unir a la sesión. El contenido ya no se encuentra disponible.", Language="eu-ES", LanguageValue="Ezin izan da sesioan sartu. Edukia jada ez dago eskuragarri."
        ///<summary>
        /// Failed to join session. The content is no longer available.
        ///</summary>
        public static string InvalidContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Failed to join session. The content is no longer available.", "No se ha podido unir a la sesión. El contenido ya no se encuentra disponible.", "Ezin izan da sesioan sartu. Edukia jada ez dago eskuragarri.");

        //*-> Name="JoinConnectionError", Key="Sessions_JoinConnectionError", DefaultValue="Failed to join session. Connection error, you need to reconnect.", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="No se ha podido unir a la sesión. Error de conexión, necesitas reconectarte.", Language="eu-ES", LanguageValue="Ezin izan da sesioan sartu. Konexio errorea, berriz konektatu behar zara."
        /// <summary>
        /// Failed to join session. Connection error, you need to reconnect.
        ///</summary>
        public static string JoinConnectionError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Failed to join session. Connection error, you need to reconnect.", "No se ha podido unir a la sesión. Error de conexión, necesitas reconectarte.", "Ezin izan da sesioan sartu. Konexio errorea, berriz konektatu behar zara.");

        //*-> Name="JoinServerError", Key="Sessions_JoinServerError", DefaultValue="Failed to join session. The session does not exist, is not compatible or server is not available.", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="No se ha podido unir a la sesión. La sesión no existe, no es compatible o el servidor no está disponible.", Language="eu-ES", LanguageValue="Ezin izan da sesioa sartu. Ez dago konexiorik, ez da bateragarria edo eta zerbitzaria ez dago eskuragarri."
        ///<summary>
        /// Failed to join session. The session does not exist, is not compatible or server is not available.
        ///</summary>
        public static string JoinServerError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Failed to join session. The session does not exist, is not compatible or server is not available.", "No se ha podido unir a la sesión. La sesión no existe, no es compatible o el servidor no está disponible.", "Ezin izan da sesioa sartu. Ez dago konexiorik, ez da bateragarria edo eta zerbitzaria ez dago eskuragarri.");

        //*-> Name="JoinGeneralError", Key="Sessions_JoinGeneralError", DefaultValue="Cannot join session '{0}' due to the following errors:", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="No es posible unirse a la sesión '{0}' debido a los siguientes errores:", Language="eu-ES", LanguageValue="Ezin izan da '{0}' sesioan sartu hurrengo arrazoiengatik:"
        /// <summary>
        /// Cannot join session '{0}' due to the following errors:
        ///</summary>
        public static string JoinGeneralError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Cannot join session '{0}' due to the following errors:", "No es posible unirse a la sesión '{0}' debido a los siguientes errores:", "Ezin izan da '{0}' sesioan sartu hurrengo arrazoiengatik:");

        //*-> Name="DownloadContentTitle", Key="Sessions_DownloadContentTitle", DefaultValue="Session content", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Contenido de sesión", Language="eu-ES", LanguageValue="Sesioaren edukia"
        ///<summary>
        /// Session content
        ///</summary>
        public static string DownloadContentTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Session content", "Contenido de sesión", "Sesioaren edukia");

        //*-> Name="DownloadContentMessage", Key="Sessions_DownloadContentMessage", DefaultValue="Before you can join the session, content will be downloaded to your computer.\n\nTotal data to download: {0}\n", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Antes de unirse a la sesión, hay contenido que necesita ser descargado en su ordenador.\n\nDatos totales a descargar: {0}\n", Language="eu-ES", LanguageValue="Sesiora sartu aurretik, edukiak ordenagailuan deskargatu behar dira.\n\nDeskargatu beharreko datuak: {0}\n"
        ///<summary>
        /// Before you can join the session, content will be downloaded to your computer.
        /// 
        /// Total data to download: {0}
        ///</summary>
        public static string DownloadContentMessage => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Before you can join the session, content will be downloaded to your computer.\n\nTotal data to download: {0}\n", "Antes de unirse a la sesión, hay contenido que necesita ser descargado en su ordenador.\n\nDatos totales a descargar: {0}\n", "Sesiora sartu aurretik, edukiak ordenagailuan deskargatu behar dira.\n\nDeskargatu beharreko datuak: {0}\n");

        //*-> Name="DownloadContentError", Key="Sessions_DownloadContentError", DefaultValue="Failed to join session. Could not download content", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="No se ha podido unir a la sesión. Fallo al descargar el contenido", Language="eu-ES", LanguageValue="Ezin izan da sesioan sartu. Edukia deskargatzean akatsa egon da"
        ///<summary>
        /// Failed to join session. Could not download content
        ///</summary>
        public static string DownloadContentError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Failed to join session. Could not download content", "No se ha podido unir a la sesión. Fallo al descargar el contenido", "Ezin izan da sesioan sartu. Edukia deskargatzean akatsa egon da");

        //*-> Name="DownloadFreeSpaceError", Key="Sessions_DownloadFreeSpaceError", DefaultValue="Failed to join session. There is not enough space to download the content, you need at least {0} free.", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="No se ha podido unir a la sesión. No hay espacio suficiente para descargar el contenido, se necesita al menos {0} libres.", Language="eu-ES", LanguageValue="Ezin izan da sesioan sartu. Edukia deskargatzeko leku nahikorik ez dago, gutxienez {0} behar da."
        ///<summary>
        /// Failed to join session. There is not enough space to download the content, you need at least {0} free.
        ///</summary>
        public static string DownloadFreeSpaceError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Failed to join session. There is not enough space to download the content, you need at least {0} free.", "No se ha podido unir a la sesión. No hay espacio suficiente para descargar el contenido, se necesita al menos {0} libres.", "Ezin izan da sesioan sartu. Edukia deskargatzeko leku nahikorik ez dago, gutxienez {0} behar da.");

        //*-> Name="ReadingContent", Key="Sessions_ReadingContent", DefaultValue="Loading content information for sessions...", ModelType="Lorronix.Player.Library.ViewModels.LandingViewModel, net7.0", Language="es-ES", LanguageValue="Cargando información de contenido para sesiones...", Language="eu-ES", LanguageValue="Sesioaren edukiei buruzko informazioa kargatzen..."
        ///<summary>
        /// Loading content information for sessions...
        ///</summary>
        public static string ReadingContent => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Loading content information for sessions...", "Cargando información de contenido para sesiones...", "Sesioaren edukiei buruzko informazioa kargatzen...");

        //*-> Name="CreationDate", Key="Sessions_CreationDate", DefaultValue="Creation date", ModelType="Lorronix.Player.Library.Sessions.SessionView, net7.0", Language="es-ES", LanguageValue="Fecha de creación", Language="eu-ES", LanguageValue="Noiz sortuta"
        ///<summary>
        /// Creation date
        ///</summary>
        public static string CreationDate => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Creation date", "Fecha de creación", "Noiz sortuta");

        //*-> Name="SessionId", Key="Sessions_SessionId", DefaultValue="Session identifier", ModelType="Lorronix.Player.Library.Sessions.SessionView, net7.0", Language="es-ES", LanguageValue="Identificador de sesión", Language="eu-ES", LanguageValue="Sesio identifikatzailea"
        ///<summary>
        /// Session identifier
        ///</summary>
        public static string SessionId => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Session identifier", "Identificador de sesión", "Sesio identifikatzailea");
    }
}
