/*
 * Exposes the general status and exit-confirmation texts in English, Spanish and Basque, each
 * chosen by Helpers.GetString_3082_1069 from the current UI culture when read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Lorronix.Applications.Wpf.Resources;

internal static class General_ResXGenerator
{
    /// <summary>
    /// Expression-bodied, so the culture is checked on every read; a change to CurrentUICulture
    /// shows in the next read, with nothing cached.
    /// </summary>
    public static string LoadingApplication => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Loading application, please wait...", "Cargando aplicación, por favor espera...", "Aplikazioa kargatzen, itxaron mesedez...");
    public static string LogoutApplication => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Logging out, please wait...", "Cerrando sesión, por favor espera...", "Saioa ixten, itxaron mesedez...");
    public static string ClosingApplication => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Closing application...", "Cerrando aplicación...", "Aplikazioa ixten...");

    public static string ApplicationExitConfirmationTitle => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Exit confirmation", "Confirmación de salida", "Irtetzeko baieztapena");
    public static string ApplicationExitConfirmationMessage => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Do you really want to exit?", "¿Seguro que quieres salir?", "Ziur irten nahi duzula?");
}
