/*
 * Supplies the texts for login and logout dialogs, each as English, Spanish and Basque versions
 * handed to a shared helper that returns one of them. The helper runs again on every read, so
 * nothing is cached here. The login error text carries formatting inside the string itself, which
 * the dialog that shows it must handle.
 */
namespace Lorronix.Applications.Resources;

internal static class Identity_ResXGenerator
{
    public static string LoginTitle
    {
        get
        {
            // Each version contains the registered-trademark sign, so the file must keep an
            // encoding that preserves it.
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("LORRONIX® Login", "Inicio de sesión de LORRONIX®", "LORRONIX® Sesio hasiera");
        }
    }

    public static string UnknownLoginError
    {
        get
        {
            // Every version has a blank-line paragraph break and bracketed url tags with escaped
            // quotes; a control that shows raw text will display those tags literally, so any edit
            // must keep the tags balanced in all three languages.
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("An unknown error has occurred. Please check your internet connection and try again.\n\nIf the problem persists, please contact our support team through LORRONIX® VirtualDesk ([url=\"https://helpdesk.example\"]helpdesk.example[/url]) or via email at [url=\"mailto:support@helpdesk.example\"]support@helpdesk.example[/url].", "Se ha producido un error desconocido, por favor, comprueba tu conexión a internet y prueba de nuevo.\n\nSi el problema persiste contacta con nuestro equipo de soporte a través de LORRONIX® VirtualDesk ([url=\"https://helpdesk.example\"]helpdesk.example[/url]) o a través del correo electrónico [url=\"mailto:support@helpdesk.example\"]support@helpdesk.example[/url].", "Errore ezezagun bat gertatu da, mesedez, egiaztatu zure interneteko konexioa eta saiatu berriro.\n\nArazoa jarraitzen badu, harremanetan jarri gure laguntza-taldearekin LORRONIX® VirtualDesk bidez ([url=\"https://helpdesk.example\"]helpdesk.example[/url]) edo posta elektronikoaren bidez [url=\"mailto:support@helpdesk.example\"]support@helpdesk.example[/url] helbidearen bitartez.");
        }
    }

    public static string LogoutLabel
    {
        get
        {
            // Used alongside LogoutTitle; the text tells the user that the application closes, so
            // the caller is expected to end the application after logout.
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The application will close, reopen it to log in again.", "Se cerrará la aplicación, vuelve a abrirla para iniciar sesión de nuevo.", "Aplikazioa itxi egingo da, berriro ireki sesioa berriro hasteko.");
        }
    }

    public static string LogoutTitle
    {
        get
        {
            return Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Log Out", "Cerrar sesión", "Sesioa Itxi");
        }
    }
}
