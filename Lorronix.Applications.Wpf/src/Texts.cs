/*
 * Holds the string keys for the WPF applications' user-facing texts as compile-time constants.
 * Each key's value equals its own identifier, and C# forbids two members with the same name, so no
 * two keys here can share a value. The prefix before the underscore groups keys by area:
 * Application, General, Identity or Sessions. Because these are const fields, the compiler copies
 * each value into every assembly that uses it, so changing a value only takes effect after those
 * assemblies are rebuilt. Declaration order has no effect, since each constant stands alone.
 */
namespace Lorronix.Applications.Wpf;

/// <summary>Texts used as keys by all Wpf application.</summary>
public static class Texts
{
    /// <summary>
    /// Keys come in text/tooltip pairs here and for the not-supported version below. The tooltip
    /// key is a separate entry, so giving a label a tooltip means adding a second constant whose
    /// value carries the Tooltip suffix.
    /// </summary>
    public const string Application_ApplicationExtendedSupportVersion = "Application_ApplicationExtendedSupportVersion";

    public const string Application_ApplicationExtendedSupportVersionTooltip = "Application_ApplicationExtendedSupportVersionTooltip";

    /// <summary>Error text displayed when there are not applications available.</summary>
    public const string Application_ApplicationNotFoundError = "Application_ApplicationNotFoundError";

    public const string Application_ApplicationNotSupportedVersion = "Application_ApplicationNotSupportedVersion";

    public const string Application_ApplicationNotSupportedVersionTooltip = "Application_ApplicationNotSupportedVersionTooltip";

    public const string Application_CreatedBy = "Application_CreatedBy";

    /// <summary>
    /// The delete flow uses five keys: the accept button, the confirmation message, the
    /// confirmation title, the error text and the tooltip. Each is a separate lookup, so none of
    /// them falls back to another.
    /// </summary>
    public const string Application_DeleteAccept = "Application_DeleteAccept";

    public const string Application_DeleteConfirmation = "Application_DeleteConfirmation";

    public const string Application_DeleteConfirmationTitle = "Application_DeleteConfirmationTitle";

    public const string Application_DeleteError = "Application_DeleteError";

    public const string Application_DeleteTooltip = "Application_DeleteTooltip";

    public const string Application_Description = "Application_Description";

    public const string Application_Download = "Application_Download";

    /// <summary>
    /// The download confirmation keys are split by the ApplicationVersion and FileSize keys. The
    /// order has no meaning because each constant stands alone, so new keys can go anywhere in the
    /// class.
    /// </summary>
    public const string Application_DownloadAccept = "Application_DownloadAccept";

    public const string Application_ApplicationVersion = "Application_ApplicationVersion";

    public const string Application_DownloadConfirmation = "Application_DownloadConfirmation";

    public const string Application_FileSize = "Application_FileSize";

    public const string Application_DownloadConfirmationTitle = "Application_DownloadConfirmationTitle";

    public const string Application_DownloadedTag = "Application_DownloadedTag";

    public const string Application_DownloadError = "Application_DownloadError";

    /// <summary>
    /// This key and Application_DownloadProgress further down have different values. A caller that
    /// picks one gets a different entry from one that picks the other.
    /// </summary>
    public const string Application_DownloadProgressFormat = "Application_DownloadProgressFormat";

    public const string Application_EncryptedApplicationIconTooltip = "Application_EncryptedApplicationIconTooltip";

    /// <summary>
    /// These filter labels share their names with the members of SessionApplicationsFilter: All,
    /// Downloaded, NotDownloaded and RecentlyUsed. This class holds no reference to that enum, so
    /// renaming an enum member leaves these keys unchanged.
    /// </summary>
    public const string Application_FilterAll = "Application_FilterAll";

    public const string Application_FilterDownloaded = "Application_FilterDownloaded";

    public const string Application_FilterNotDownloaded = "Application_FilterNotDownloaded";

    public const string Application_FilterRecentlyUsed = "Application_FilterRecentlyUsed";

    public const string Application_Filters = "Application_Filters";

    public const string Application_Languages = "Application_Languages";

    public const string Application_LocallyAddedTag = "Application_LocallyAddedTag";

    public const string Application_MoreInfo = "Application_MoreInfo";

    public const string Application_Name = "Application_Name";

    /// <summary>Message text displayed when there are not applications available.</summary>
    public const string Application_NoApplications = "Application_NoApplications";

    public const string Application_NoDescriptionAvailable = "Application_NoDescriptionAvailable";

    /// <summary>Message text displayed when there are not applications available according to applied filters.</summary>
    public const string Application_NoFilteredApplications = "Application_NoFilteredApplications";

    /// <summary>
    /// NoUpdatesAvailable is separate from the Application_NoApplications and
    /// Application_NoFilteredApplications empty-list messages above.
    /// </summary>
    public const string Application_NoUpdatesAvailable = "Application_NoUpdatesAvailable";

    public const string Application_RecentlyUsedTag = "Application_RecentlyUsedTag";

    public const string Application_Refresh = "Application_Refresh";

    public const string Application_RefreshTooltip = "Application_RefreshTooltip";

    public const string Application_Subtitle = "Application_Subtitle";

    public const string Application_Tags = "Application_Tags";

    public const string Application_TitlePlural = "Application_TitlePlural";

    /// <summary>
    /// The update keys follow the download set one for one: action, accept, confirmation,
    /// confirmation title, error and progress format. The update set also has the
    /// UpdateAvailableTag key.
    /// </summary>
    public const string Application_Update = "Application_Update";

    public const string Application_UpdateAccept = "Application_UpdateAccept";

    public const string Application_UpdateAvailableTag = "Application_UpdateAvailableTag";

    public const string Application_UpdateConfirmation = "Application_UpdateConfirmation";

    public const string Application_UpdateConfirmationTitle = "Application_UpdateConfirmationTitle";

    public const string Application_UpdateError = "Application_UpdateError";

    public const string Application_UpdateProgressFormat = "Application_UpdateProgressFormat";

    public const string Application_Engine = "Application_Engine";

    /// <summary>
    /// This key is separate from Application_ApplicationVersion. One labels the application's own
    /// version and the other the Lorronix version.
    /// </summary>
    public const string Application_LorronixVersion = "Application_LorronixVersion";

    /// <summary>
    /// This key and General_ActionDisabledWhileInSession below have the same suffix but different
    /// prefixes, so they are two distinct keys and cannot stand in for each other.
    /// </summary>
    public const string Application_ActionDisabledWhileInSession = "Application_ActionDisabledWhileInSession";

    public const string Application_CancelDownload = "Application_CancelDownload";

    public const string Application_DownloadProgress = "Application_DownloadProgress";

    /// <summary>
    /// Loading, logout and closing are three separate General keys, one for each application state
    /// text.
    /// </summary>
    public const string General_LoadingApplication = "General_LoadingApplication";

    public const string General_LogoutApplication = "General_LogoutApplication";

    public const string General_ClosingApplication = "General_ClosingApplication";

    /// <summary>
    /// The exit confirmation is split into a title key and a message key, the same way the
    /// Application and Sessions dialogs split them.
    /// </summary>
    public const string General_ApplicationExitConfirmationTitle = "General_ApplicationExitConfirmationTitle";

    public const string General_ApplicationExitConfirmationMessage = "General_ApplicationExitConfirmationMessage";

    /// <summary>
    /// These three network-service keys have no blank lines between them, unlike the rest of the
    /// class. Latency and PackageLoss are separate keys, not suffixes joined onto
    /// General_NetworkService at run time.
    /// </summary>
    public const string General_NetworkService = "General_NetworkService";
    public const string General_NetworkServiceLatency = "General_NetworkServiceLatency";
    public const string General_NetworkServicePackageLoss = "General_NetworkServicePackageLoss";

    public const string General_Language = "General_Language";

    public const string General_ActionDisabledWhileInSession = "General_ActionDisabledWhileInSession";

    /// <summary>
    /// Only two Identity keys are declared: Portal and Profile.
    /// </summary>
    public const string Identity_Portal = "Identity_Portal";

    public const string Identity_Profile = "Identity_Profile";

    public const string Sessions_ActiveSessionSubtitle = "Sessions_ActiveSessionSubtitle";

    public const string Sessions_ActiveSessionTitle = "Sessions_ActiveSessionTitle";

    public const string Sessions_ApplicationSelectionSubtitle = "Sessions_ApplicationSelectionSubtitle";

    public const string Sessions_ApplicationSelectionTitle = "Sessions_ApplicationSelectionTitle";

    public const string Sessions_CopySessionId = "Sessions_CopySessionId";

    public const string Sessions_CreateNewSessionSubtitle = "Sessions_CreateNewSessionSubtitle";

    public const string Sessions_CreateNewSessionTitle = "Sessions_CreateNewSessionTitle";

    public const string Sessions_CreateSessionDisabledTooltip = "Sessions_CreateSessionDisabledTooltip";

    public const string Sessions_InsertToken = "Sessions_InsertToken";

    /// <summary>
    /// Joining has a general error key and a separate server error title key. Callers choose which
    /// one to use; the keys do not depend on each other.
    /// </summary>
    public const string Sessions_JoinGeneralError = "Sessions_JoinGeneralError";

    public const string Sessions_JoinServerErrorTitle = "Sessions_JoinServerErrorTitle";

    public const string Sessions_JoinSession = "Sessions_JoinSession";

    public const string Sessions_JoinSessionDisclaimer = "Sessions_JoinSessionDisclaimer";

    public const string Sessions_JoinSessionSubtitle = "Sessions_JoinSessionSubtitle";

    public const string Sessions_JoinSessionTitle = "Sessions_JoinSessionTitle";

    public const string Sessions_LeaveSession = "Sessions_LeaveSession";

    public const string Sessions_LeaveSessionConfirmation = "Sessions_LeaveSessionConfirmation";

    public const string Sessions_LeaveSessionError = "Sessions_LeaveSessionError";

    /// <summary>
    /// MaxSessionConnectionsWarning is the only Sessions key here with Warning in its name. The
    /// other failure keys end in Error.
    /// </summary>
    public const string Sessions_MaxSessionConnectionsWarning = "Sessions_MaxSessionConnectionsWarning";

    public const string Sessions_RefreshSessionsError = "Sessions_RefreshSessionsError";

    public const string Sessions_RequiredFieldError = "Sessions_RequiredFieldError";

    public const string Sessions_SelectApplication = "Sessions_SelectApplication";

    public const string Sessions_SessionApplicationDownload = "Sessions_SessionApplicationDownload";

    public const string Sessions_SessionApplicationLabel = "Sessions_SessionApplicationLabel";

    public const string Sessions_SessionApplicationNotDownloadedContent = "Sessions_SessionApplicationNotDownloadedContent";

    /// <summary>
    /// The not-downloaded and not-updated states share a set of session application keys. Each
    /// state has its own title key, and the download and update actions plus the skip-update option
    /// each have their own key.
    /// </summary>
    public const string Sessions_SessionApplicationNotDownloadedTitle = "Sessions_SessionApplicationNotDownloadedTitle";

    public const string Sessions_SessionApplicationNotUpdatedTitle = "Sessions_SessionApplicationNotUpdatedTitle";

    public const string Sessions_SessionApplicationSkipUpdate = "Sessions_SessionApplicationSkipUpdate";

    public const string Sessions_SessionApplicationUpdate = "Sessions_SessionApplicationUpdate";

    public const string Sessions_SessionCreationError = "Sessions_SessionCreationError";

    public const string Sessions_SessionIdCopiedContent = "Sessions_SessionIdCopiedContent";

    public const string Sessions_SessionIdCopiedTitle = "Sessions_SessionIdCopiedTitle";

    public const string Sessions_SessionIdentifierPlaceholder = "Sessions_SessionIdentifierPlaceholder";

    public const string Sessions_SessionInfoConnectionList = "Sessions_SessionInfoConnectionList";

    public const string Sessions_SessionInfoSessionId = "Sessions_SessionInfoSessionId";

    /// <summary>
    /// The join flow has its own content keys for the not-downloaded and not-updated cases. They
    /// are separate from SessionApplicationNotDownloadedContent above, so the join and create texts
    /// can differ.
    /// </summary>
    public const string Sessions_SessionJoinApplicationNotDownloadedContent = "Sessions_SessionJoinApplicationNotDownloadedContent";

    public const string Sessions_SessionJoinApplicationNotUpdatedContent = "Sessions_SessionJoinApplicationNotUpdatedContent";

    public const string Sessions_SessionList = "Sessions_SessionList";

    public const string Sessions_SessionListSubtitle = "Sessions_SessionListSubtitle";

    public const string Sessions_SessionsListNoSessionAvailable = "Sessions_SessionsListNoSessionAvailable";

    public const string Sessions_StopSession = "Sessions_StopSession";

    public const string Sessions_StopSessionError = "Sessions_StopSessionError";

    public const string Sessions_TitlePlural = "Sessions_TitlePlural";

    /// <summary>
    /// CreateJoinSession and CreateSession are distinct values, so a label for the combined action
    /// and one for creation alone come from different entries.
    /// </summary>
    public const string Sessions_CreateJoinSession = "Sessions_CreateJoinSession";

    public const string Sessions_CreateSession = "Sessions_CreateSession";

    /// <summary>
    /// CopySessionIdNoApplication has a different value from Sessions_CopySessionId above, so the
    /// two copy texts are separate entries.
    /// </summary>
    public const string Sessions_CopySessionIdNoApplication = "Sessions_CopySessionIdNoApplication";

    public const string Sessions_SessionWithoutApplicationMessage = "Sessions_SessionWithoutApplicationMessage";
}
