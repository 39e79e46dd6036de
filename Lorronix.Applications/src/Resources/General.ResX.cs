/*
 * Supplies common dialog words and error titles, each as English, Spanish and Basque texts handed
 * to a shared helper that returns one of them. No getter caches its result: every read calls the
 * helper again, so the text follows whatever the helper selects at that moment. Any new label
 * needs all three texts in the same order as the others.
 */
namespace Lorronix.Applications.Resources;

internal static class General_ResXGenerator
{
    public static string Yes
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Yes", "Sí", "Bai");
        }
    }

    public static string No
    {
        get
        {
            // The English and Spanish texts are the same word here.
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("No", "No", "Ez");
        }
    }

    public static string Ok
    {
        get
        {
            // All three languages use the same text, so this label never changes with the
            // selection.
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("OK", "OK", "OK");
        }
    }

    public static string Close
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Close", "Cerrar", "Itxi");
        }
    }

    public static string Cancel
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Cancel", "Cancelar", "Ezeztatu");
        }
    }

    public static string Continue
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Continue", "Continuar", "Jarraitu");
        }
    }

    public static string ErrorTitle
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Error", "Error", "Errorea");
        }
    }

    public static string ExceptionTitle
    {
        get
        {
            // The Spanish text matches the Spanish text of ErrorTitle, so in Spanish the crash and
            // error titles read the same, while English shows "Crash".
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Crash", "Error", "Talka");
        }
    }

    public static string ApplicationInitializationError
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("An error occurred while initializing the application.", "Ha ocurrido un error al inicializar la aplicación.", "Errore bat gertatu da aplikazio hasieran.");
        }
    }
}
