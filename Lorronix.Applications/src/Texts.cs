/*
 * String keys grouped by area prefix (Configuration, Content, General, Identity, Session,
 * Sessions, Update), with each value equal to its field's name. Changing a value changes the key
 * that every caller passes on.
 */
namespace Lorronix.Applications;

public static class Texts
{
    public const string Configuration_CopyData = "Configuration_CopyData";

    public const string Content_ApplicationPathNotFoundError = "Content_ApplicationPathNotFoundError";

    /// <summary>
    /// General keys cover the shared button labels yes, no, ok, close, cancel and continue, plus
    /// error titles and an initialization error.
    /// </summary>
    public const string General_Yes = "General_Yes";

    public const string General_No = "General_No";

    public const string General_Ok = "General_Ok";

    public const string General_Close = "General_Close";

    public const string General_Cancel = "General_Cancel";

    public const string General_Continue = "General_Continue";

    public const string General_ErrorTitle = "General_ErrorTitle";

    public const string General_ExceptionTitle = "General_ExceptionTitle";

    public const string General_ApplicationInitializationError = "General_ApplicationInitializationError";

    /// <summary>
    /// Identity keys cover the login title, an unknown login error, and the logout label and title.
    /// </summary>
    public const string Identity_LoginTitle = "Identity_LoginTitle";

    public const string Identity_UnknownLoginError = "Identity_UnknownLoginError";

    public const string Identity_LogoutLabel = "Identity_LogoutLabel";

    public const string Identity_LogoutTitle = "Identity_LogoutTitle";

    public const string Session_CreateSessionError = "Session_CreateSessionError";

    public const string Session_StopSessionConfirmation = "Session_StopSessionConfirmation";

    /// <summary>
    /// Sessions keys come in Item and Summary pairs for download errors and for missing content,
    /// plus a tips key for missing content.
    /// </summary>
    public const string Sessions_ContentDownloadErrorItem = "Sessions_ContentDownloadErrorItem";

    public const string Sessions_ContentNotFoundItem = "Sessions_ContentNotFoundItem";

    public const string Sessions_ContentDownloadErrorSummary = "Sessions_ContentDownloadErrorSummary";

    public const string Sessions_ContentNotFoundSummary = "Sessions_ContentNotFoundSummary";

    public const string Sessions_ContentNotFoundTips = "Sessions_ContentNotFoundTips";

    /// <summary>
    /// Update keys follow an update check through checking, no version found, new version found and
    /// new version downloaded.
    /// </summary>
    public const string Update_CheckingVersion = "Update_CheckingVersion";

    public const string Update_NoVersionFound = "Update_NoVersionFound";

    public const string Update_NewVersionFound = "Update_NewVersionFound";

    public const string Update_NewVersionDownloaded = "Update_NewVersionDownloaded";
}
