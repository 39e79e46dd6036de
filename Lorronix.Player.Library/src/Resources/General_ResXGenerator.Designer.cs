namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class General_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string Yes => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Yes","Sí","Bai");

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string No => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("No","No","Ez");

        /// <summary>
        ///   Looks up a localized string similar to Create.
        /// </summary>
        public static string Create => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Create","Crear","Sortu");

        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string Save => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Save","Guardar","Gorde");

        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string Browse => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Browse","Buscar","Bilatu");

        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string Remove => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Remove","Eliminar","Ezabatu");

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string Copy => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Copy","Copiar","Kopiatu");

        /// <summary>
        ///   Looks up a localized string similar to Exit.
        /// </summary>
        public static string Exit => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Exit","Salir","Irten");

        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        public static string Continue => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Continue","Continuar","Jarraitu");

        /// <summary>
        ///   Looks up a localized string similar to Retry.
        /// </summary>
        public static string Retry => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Retry","Reintentar","Berriro saiatu");

        /// <summary>
        ///   Looks up a localized string similar to {0} files.
        /// </summary>
        public static string Filter => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("{0} files","Ficheros {0}","{0} Fitxategiak");

        /// <summary>
        ///   Looks up a localized string similar to -- None --.
        /// </summary>
        public static string SelectionNone => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("-- None --","-- Ninguno --","-- Bat ere ez --");

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string ErrorTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Error","Error","Errorea");

        /// <summary>
        ///   Looks up a localized string similar to Exit confirmation.
        /// </summary>
        public static string ApplicationExitConfirmationTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Exit confirmation","Confirmación de salida","Irtetzeko baieztapena");

        /// <summary>
        ///   Looks up a localized string similar to Do you really want to exit?.
        /// </summary>
        public static string ApplicationExitConfirmationMessage => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Do you really want to exit?","¿Seguro que quieres salir?","Ziur irten nahi duzula?");

        /// <summary>
        ///   Looks up a localized string similar to Loading application, please wait....
        /// </summary>
        public static string LoadingApplication => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Loading application, please wait...","Cargando aplicación, por favor espera...","Aplikazioa kargatzen, itxaron mesedez...");

        /// <summary>
        ///   Looks up a localized string similar to LORRONIX® Single Player.
        /// </summary>
        public static string ApplicationTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("LORRONIX® Single Player","LORRONIX® Single Player","LORRONIX® Single Player");

        /// <summary>
        ///   Looks up a localized string similar to LORRONIX® Single Player.
        /// </summary>
        public static string ApplicationWindowTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("LORRONIX® Single Player","LORRONIX® Single Player","LORRONIX® Single Player");

        /// <summary>
        ///   Looks up a localized string similar to v.
        /// </summary>
        public static string ApplicationVersion => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("v","v","v");

        /// <summary>
        ///   Looks up a localized string similar to Connection error.
        /// </summary>
        public static string NotConnectedErrorTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Connection error","Error de conexión","Konexio errorea");

        /// <summary>
        ///   Looks up a localized string similar to No available network has been detected, check your network connection..
        /// </summary>
        public static string NotConnectedError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("No available network has been detected, check your network connection.","No se ha detectado ninguna red disponible, revisa tu conexión de red.","Ez da sarerik aurkitu, egiaztatu zure sare konexioa.");

        /// <summary>
        ///   Looks up a localized string similar to Log file not found.
        /// </summary>
        public static string LogFileNotFoundErrorTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Log file not found","Archivo de log no encontrado","log fitxategia ez da aurkitu");

        /// <summary>
        ///   Looks up a localized string similar to Log not found in path {0}..
        /// </summary>
        public static string LogFileNotFoundError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Log not found in path {0}.","No se ha encontrado el archivo de logs en la ruta {0}.","Ez da log fitxategia aurkitu {0} kokalekuan.");

        /// <summary>
        ///   Looks up a localized string similar to {0} log path cannot be resolved, make sure the application is running..
        /// </summary>
        public static string LogFilPathEmpty => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("{0} log path cannot be resolved, make sure the application is running.","No se puede resolver la ruta del archivo de logs de {0}, asegúrate de que la aplicación está arrancada.","Ezin da aurkitu {0} log fitxategiko bidea, ziurtatu aplikazioa abiarazita dagoela.");

        /// <summary>
        ///   Looks up a localized string similar to LORRONIX® Portal account required.
        /// </summary>
        public static string LorronixPortalAccountRequired => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("LORRONIX® Portal account required","Requiere una cuenta de LORRONIX® Portal","LORRONIX® Portal kontu bat beharrezkoa da");

        /// <summary>
        ///   Looks up a localized string similar to In order to access the contents of your organization, the application must be authorized in LORRONIX® Portal.
        ///
        ///A web browser will be opened to complete the authorization..
        /// </summary>
        public static string WebBrowserWarning => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("In order to access the contents of your organization, the application must be authorized in LORRONIX® Portal.\n\nA web browser will be opened to complete the authorization.","Se abrirá un navegador web para completar el proceso de autorización de la solicitud en el Portal Lorronix.","Web nabigatzailea irekiko da LORRONIX® Portal-ekin baimen prozesua burutzeko.");

        /// <summary>
        ///   Looks up a localized string similar to Waiting for authorization on web browser.
        /// </summary>
        public static string WaitingAuthorization => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Waiting for authorization on web browser","Esperando autorización en el navegador web","Web nabigatzailearen baimenaren zain");

        /// <summary>
        ///   Looks up a localized string similar to Content folders overwritten.
        /// </summary>
        public static string ContentFoldersOverwritten => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Content folders overwritten","Carpetas de contenido sobrescritas","Aldatutako eduki-karpetak");
    }
}
