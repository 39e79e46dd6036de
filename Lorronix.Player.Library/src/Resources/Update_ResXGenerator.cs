namespace Lorronix.Player.Library.Resources
{
    ///<summary>
    /// ResXGenerator for localized string. Do not modify this class.
    ///</summary>
    internal static class Update_ResXGenerator
    {
        //*-> Name="CheckingVersion", Key="Update_CheckingVersion", DefaultValue="Checking for a new version, please wait...", ModelType="Lorronix.Player.Library.Updates.UpdatesChecker, net7.0", Language="es-ES", LanguageValue="Comprobando nuevas versiones, espera por favor...", Language="eu-ES", LanguageValue="Bertsio berriak dauden egiaztatzen, itxaron mesedez..."
        ///<summary>
        /// Checking for a new version, please wait...
        ///</summary>
        public static string CheckingVersion => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Checking for a new version, please wait...", "Comprobando nuevas versiones, espera por favor...", "Bertsio berriak dauden egiaztatzen, itxaron mesedez...");

        //*-> Name="NoVersionFound", Key="Update_NoVersionFound", DefaultValue="Currently using the latest version.", ModelType="Lorronix.Player.Library.Updates.UpdatesChecker, net7.0", Language="es-ES", LanguageValue="Se está usando la última versión.", Language="eu-ES", LanguageValue="Azken bertsioa duzu."
        ///<summary>
        /// Currently using the latest version.
        ///</summary>
        public static string NoVersionFound => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Currently using the latest version.", "Se está usando la última versión.", "Azken bertsioa duzu.");

        //*-> Name="NewVersionFound", Key="Update_NewVersionFound", DefaultValue="New version found. Downloading, please wait ({0}%)...", ModelType="Lorronix.Player.Library.Updates.UpdatesChecker, net7.0", Language="es-ES", LanguageValue="Se ha encontrado una nueva versión. Descargando, espera por favor ({0}%)...", Language="eu-ES", LanguageValue="Bertsio berri bat aurkitu da. Deskargatzen, itxaron mesedez ({0}%)..."
        ///<summary>
        /// New version found. Downloading, please wait ({0}%)...
        ///</summary>
        public static string NewVersionFound => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("New version found. Downloading, please wait ({0}%)...", "Se ha encontrado una nueva versión. Descargando, espera por favor ({0}%)...", "Bertsio berri bat aurkitu da. Deskargatzen, itxaron mesedez ({0}%)...");

        //*-> Name="NewVersionDownloaded", Key="Update_NewVersionDownloaded", DefaultValue="New version downloaded. Installing, please wait...", ModelType="Lorronix.Player.Library.Updates.UpdatesChecker, net7.0", Language="es-ES", LanguageValue="Se ha descargado la nueva versión. Instalando, espera por favor...", Language="eu-ES", LanguageValue="Bertsio berria deskargatu da. Instalatzen, itxaron mesedez..."
        ///<summary>
        /// New version downloaded. Installing, please wait...
        ///</summary>
        public static string NewVersionDownloaded => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("New version downloaded. Installing, please wait...", "Se ha descargado la nueva versión. Instalando, espera por favor...", "Bertsio berria deskargatu da. Instalatzen, itxaron mesedez...");
    }
}
