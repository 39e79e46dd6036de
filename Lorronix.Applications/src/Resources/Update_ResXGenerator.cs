/*
 * Exposes update-progress messages as properties that pick English, Spanish or Basque text through
 * Helpers. The text is chosen anew on each read, so a UI culture change applies to the next
 * access.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Resources;

internal static class Update_ResXGenerator
{
    public static string CheckingVersion => global::Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Checking for a new version, please wait...", "Comprobando nuevas versiones, espera por favor...", "Bertsio berriak dauden egiaztatzen, itxaron mesedez...");

    public static string NoVersionFound => global::Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Currently using the latest version.", "Se está usando la última versión.", "Azken bertsioa duzu.");

    /// <summary>
    /// Contains a {0} placeholder for the download percentage that the caller fills in; for
    /// example, formatting with 42 gives "...Downloading, please wait (42%)...".
    /// </summary>
    public static string NewVersionFound => global::Aigamo.ResXGenerator.Helpers.GetString_3082_1069("New version found. Downloading, please wait ({0}%)...", "Se ha encontrado una nueva versión. Descargando, espera por favor ({0}%)...", "Bertsio berri bat aurkitu da. Deskargatzen, itxaron mesedez ({0}%)...");

    public static string NewVersionDownloaded => global::Aigamo.ResXGenerator.Helpers.GetString_3082_1069("New version downloaded. Installing, please wait...", "Se ha descargado la nueva versión. Instalando, espera por favor...", "Bertsio berria deskargatu da. Instalatzen, itxaron mesedez...");
}
