namespace Lorronix.Monitor.Library.Resources {
    internal static class Configuration_ResXGenerator {
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Global configuration".
        /// </summary>
        public static string GlobalConfiguration {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Global configuration",
                                "Configuración global",
                                "Konfigurazio orokorra");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Command line".
        /// </summary>
        public static string CommandLine {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Command line",
                                "Línea de comandos",
                                "Komando lerroa");
            }
        }
    }
}
