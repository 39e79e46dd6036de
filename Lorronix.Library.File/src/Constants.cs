/*
 * Holds shared constant strings: the named HttpClient the downloader asks for, and the user
 * settings file name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.File;

[SuppressMessage("Maintainability", "CA1515:Consider making public types internal")]
public static class Constants
{
    // HttpClient
    public const String FileDownloaderHttpClientName = "FileDownloaderHttpClient";

    public const String UserSettingsFileName = "usersettings.json";
}
