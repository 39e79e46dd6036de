namespace Lorronix.Monitor.Library.Resources {
    internal static class General_ResXGenerator {
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Monitor".
        /// </summary>
        public static string Title {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Monitor",
                                "Monitor",
                                "Monitorea");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "LORRONIX® Monitor".
        /// </summary>
        public static string WindowTitle {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "LORRONIX® Monitor",
                                "LORRONIX® Monitor",
                                "LORRONIX® Monitor");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Server Port".
        /// </summary>
        public static string ServerPort {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Server Port",
                                "Puerto del servidor",
                                "Zerbitzariko ataka");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Server Host".
        /// </summary>
        public static string ServerHost {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Server Host",
                                "Host del servidor",
                                "Zerbitzariaren host-a");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Machine name".
        /// </summary>
        public static string MachineName {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Machine name",
                                "Nombre de máquina",
                                "Makinaren izena");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Status".
        /// </summary>
        public static string Status {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Status",
                                "Estado",
                                "Egoera");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Copy".
        /// </summary>
        public static string Copy {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Copy",
                                "Copiar",
                                "Kopiatu");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Exit".
        /// </summary>
        public static string Exit {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Exit",
                                "Salir",
                                "Irten");
            }
        }
    }
}
