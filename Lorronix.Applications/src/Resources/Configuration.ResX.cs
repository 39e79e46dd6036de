/*
 * Supplies one localized label by passing its English, Spanish and Basque texts to a shared helper
 * that returns one of them.
 */
namespace Lorronix.Applications.Resources;

internal static class Configuration_ResXGenerator
{
    public static string CopyData
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Copy Data", "Copiar Datos", "Datuak kopiatu");
        }
    }
}
