namespace Lorronix.Monitor.Library.Resources {
    internal static class Communication_ResXGenerator {
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Looking for the server, please wait...".
        /// </summary>
        public static string HostSearchStarted {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Looking for the server, please wait...",
                                "Buscando el servidor, espera por favor...",
                                "Zerbitzariaren bila, itxaron mesedez...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Server not found, searching again in {0} seconds...".
        /// </summary>
        public static string NoHostsFound {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Server not found, searching again in {0} seconds...",
                                "No se ha encontrado el servidor, volviendo a buscar en {0} segundos...",
                                "Ez da zerbitzaria aurkitu, {0} segundo barru berriz bilatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "This equipment was not found on the server ({0}), searching again in {1} seconds...".
        /// </summary>
        public static string HostEquipmentNotFound {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "This equipment was not found on the server ({0}), searching again " +
                                    "in {1} seconds...",
                                "No se ha encontrado este equipamiento en el servidor ({0}) volviendo a " +
                                    "buscar en {1} segundos...",
                                "Ez da ekipo hau zerbitzarian aurkitu ({0}) {1} segundo barru " +
                                    "berriz bilatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "This equipment was not enabled on the server ({0}), searching again in {1} seconds...".
        /// </summary>
        public static string HostEquipmentNotEnabled {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "This equipment was not enabled on the server ({0}), searching again in {1} " +
                                    "seconds...",
                                "No se ha habilitado este equipamiento en el servidor ({0}), volviendo " +
                                    "a buscar en {1} segundos...",
                                "Ekipo hau ez da zerbitzarian gaituta ({0}), {1} segundo barru " +
                                    "bilatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Multiple servers have been found ({0}) with this equipment but none of them is enabled, it has to be enabled in one of them. Searching again in {1} seconds...".
        /// </summary>
        public static string MultipleHostsFound {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Multiple servers have been found ({0}) with this equipment but none of them " +
                                    "is enabled, it has to be enabled in one of them. Searching again in {1} " +
                                    "seconds...",
                                "Se han encontrado múltiples servidores ({0}) con este equipamiento " +
                                    "pero en ninguno de ellos está habilitado, tiene que estar habilitado en " +
                                    "uno de ellos. Volviendo a buscar en {1} segundos...",
                                "Hainbat zerbitzari aurkitu dira ({0}) ekipo honekin, " +
                                    "baina beraietako batean ere ez dago gaituta, " +
                                    "beraietako batean gaitu behar da. {1} segundo " +
                                    "barru berriz bilatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Multiple servers have been found ({0}) but none have this equipment registered. Searching again in {1} seconds...".
        /// </summary>
        public static string MultipleHostsNotFound {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Multiple servers have been found ({0}) but none have this equipment registered. " +
                                    "Searching again in {1} seconds...",
                                "Se han encontrado múltiples servidores ({0}) pero en ninguno está este " +
                                    "equipamiento registrado. Volviendo a buscar en {1} segundos...",
                                "Hainbat zerbitzari aurkitu dira ({0}) baina ez dago " +
                                    "erregistratuta horietako batean ere. {1} segundo barru berriz bilatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Multiple servers have been found ({0}) with this equipment enabled, it can only be active on one of them at a time. Searching again in {1} seconds...".
        /// </summary>
        public static string MultipleHostsEnabledFound {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Multiple servers have been found ({0}) with this equipment enabled, " +
                                    "it can only be active on one of them at a time. Searching again in {1} " +
                                    "seconds...",
                                "Se han encontrado múltiples servidores ({0}) con este equipamiento " +
                                    "habilitado, solo puede estar activo en uno de ellos a la vez. Volviendo a " +
                                    "buscar en {1} segundos...",
                                "Hainbat zerbitzari aurkitu dira ({0}) ekipo hau gaitua dutenak, " +
                                    "bakarrik batean egon behar da aktibo. {1} segundo " +
                                    "barru berriz bilatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Lost connection to the server, retrying in {0} seconds...".
        /// </summary>
        public static string ConnectionClosed {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Lost connection to the server, retrying in {0} seconds...",
                                "Conexión perdida con el servidor, reintentando en {0} segundos...",
                                "Zerbitzariarekin konexioa galdu da, {0} segundo barru " +
                                    "berriz konektatzen saiatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Connection to the server failed, retrying in {0} seconds...".
        /// </summary>
        public static string ConnectionFailed {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Connection to the server failed, retrying in {0} seconds...",
                                "Conexión al servidor fallida, reintentando en {0} segundos...",
                                "Zerbitzariarekin konektatzea ezinezkoa izan da,  {0} segundo barru berriz saiatuko da...");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Connection rejected by the server".
        /// </summary>
        public static string ConnectionRefused {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Connection rejected by the server",
                                "Conexión rechazada por el servidor",
                                "Zerbitzariak konexioa atzera bota du");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Connected to the server".
        /// </summary>
        public static string Connected {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Connected to the server",
                                "Conectado al servidor",
                                "Zerbitzariarekin konektatuta");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Disconnected from the server".
        /// </summary>
        public static string Disconnected {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Disconnected from the server",
                                "Desconectado del servidor",
                                "Zerbitzariarekin deskonektatuta");
            }
        }
        
        /// <summary>
        ///   Busca una cadena traducida similar a "Network error, retrying in {0} seconds...".
        /// </summary>
        public static string NetworkError {
            get {
                return Aigamo.ResXGenerator.Helpers.GetString_3082_1069(
                                "Network error, retrying in {0} seconds...",
                                "Error de red, reintentando en {0} segundos...",
                                "Sareko errorea, {0} segundo barru berriro saiatzen...");
            }
        }
    }
}
