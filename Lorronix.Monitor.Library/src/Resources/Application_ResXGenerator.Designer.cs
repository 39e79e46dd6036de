namespace Lorronix.Monitor.Library.Resources {
    internal static class Application_ResXGenerator {
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Downloading application &apos;{0}&apos; ({1}%), please wait...".
        /// </summary>
        public static string ApplicationDownloading {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Downloading application '{0}' ({1}%), please wait...",
                                "Descargando aplicación '{0}' ({1}%), espera por favor...",
                                "Aplikazioa deskargatzen '{0}' ({1}%), itxaron mesedez...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Extracting application &apos;{0}&apos;, please wait...".
        /// </summary>
        public static string ApplicationExtracting {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Extracting application '{0}', please wait...",
                                "Extrayendo aplicación '{0}', espera por favor...",
                                "Aplikazioa ateratzen'{0}', itxaron mesedez...");
            }
        }
    }
}
