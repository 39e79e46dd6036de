/*
 * Defines text keys, each value spelled exactly like its member name. The prefix before the
 * underscore groups the keys by area: configuration, form, general, menu, play form, session info,
 * session join and sessions. Because these are const, every value is compiled into each caller, so
 * a changed value only takes effect in callers that are rebuilt.
 */
namespace Lorronix.Player.Library;

/// <summary>
/// Static class holding only constants, so it cannot be instantiated and callers use Texts.Name
/// directly.
/// </summary>
public static class Texts
{
	/// <summary>
	/// Configuration keys; the two AboutContent keys differ only by the Igloo suffix, which matches
	/// the --igloo value in Parameters.
	/// </summary>
	public const string Configuration_GlobalConfiguration = "Configuration_GlobalConfiguration";
	public const string Configuration_CommandLine = "Configuration_CommandLine";
	public const string Configuration_AboutContent = "Configuration_AboutContent";
	public const string Configuration_AboutContentIgloo = "Configuration_AboutContentIgloo";
	public const string Configuration_AboutAdvanced = "Configuration_AboutAdvanced";

	/// <summary>
	/// Form keys: six end in Error, and a seventh, Form_ErrorSummary, has Error in the middle of
	/// its name.
	/// </summary>
	public const string Form_RequiredFieldError = "Form_RequiredFieldError";
	public const string Form_InvalidExeFileNameError = "Form_InvalidExeFileNameError";
	public const string Form_CompareError = "Form_CompareError";
	public const string Form_EmailAddressError = "Form_EmailAddressError";
	public const string Form_MinLengthError = "Form_MinLengthError";
	public const string Form_MaxLengthError = "Form_MaxLengthError";
	public const string Form_ErrorSummary = "Form_ErrorSummary";

	/// <summary>
	/// General keys: Create through Filter are single words, and the later keys are longer phrases.
	/// </summary>
	public const string General_Create = "General_Create";
	public const string General_Save = "General_Save";
	public const string General_Browse = "General_Browse";
	public const string General_Remove = "General_Remove";
	public const string General_Copy = "General_Copy";
	public const string General_Exit = "General_Exit";
	public const string General_Retry = "General_Retry";
	public const string General_Filter = "General_Filter";
	public const string General_SelectionNone = "General_SelectionNone";
	public const string General_ApplicationVersion = "General_ApplicationVersion";
	/// <summary>
	/// NotConnected and LogFileNotFound each come as a pair: one key with a Title suffix and one
	/// without.
	/// </summary>
	public const string General_NotConnectedErrorTitle = "General_NotConnectedErrorTitle";
	public const string General_NotConnectedError = "General_NotConnectedError";
	public const string General_LogFileNotFoundErrorTitle = "General_LogFileNotFoundErrorTitle";
	public const string General_LogFileNotFoundError = "General_LogFileNotFoundError";
	public const string General_LogFilPathEmpty = "General_LogFilPathEmpty";
	public const string General_LandingWelcomeSubtitle = "General_LandingWelcomeSubtitle";
	public const string General_Version = "General_Version";
	/// <summary>
	/// WhatsNew and WhatsNewExtended share a stem but are separate keys with separate values.
	/// </summary>
	public const string General_WhatsNew = "General_WhatsNew";
	public const string General_WhatsNewExtended = "General_WhatsNewExtended";

	/// <summary>
	/// Menu_NewSession and Sessions_NewSession have different values, so each must be referenced
	/// through its own constant.
	/// </summary>
	public const string Menu_Sessions = "Menu_Sessions";
	public const string Menu_NewSession = "Menu_NewSession";
	public const string Menu_Applications = "Menu_Applications";

	/// <summary>
	/// PlayForm keys: Title and Message come first, followed by keys named for form fields and
	/// options.
	/// </summary>
	public const string PlayForm_Title = "PlayForm_Title";
	public const string PlayForm_Message = "PlayForm_Message";
	public const string PlayForm_AvatarName = "PlayForm_AvatarName";
	public const string PlayForm_VrHeadset = "PlayForm_VrHeadset";
	/// <summary>
	/// Three keys share the HandTracker stem: one for selecting, plus Disabled and Native.
	/// </summary>
	public const string PlayForm_SelectHandTracker = "PlayForm_SelectHandTracker";
	public const string PlayForm_HandTrackerDisabled = "PlayForm_HandTrackerDisabled";
	public const string PlayForm_HandTrackerNative = "PlayForm_HandTrackerNative";
	public const string PlayForm_MouseKeyboard = "PlayForm_MouseKeyboard";
	public const string PlayForm_StartSession = "PlayForm_StartSession";
	/// <summary>
	/// ExtraParameters has a companion ExtraParametersDescription key further down, declared as its
	/// own constant.
	/// </summary>
	public const string PlayForm_ExtraParameters = "PlayForm_ExtraParameters";
	public const string PlayForm_AdvancedSettings = "PlayForm_AdvancedSettings";
	public const string PlayForm_RunModes = "PlayForm_RunModes";
	public const string PlayForm_Default = "PlayForm_Default";
	public const string PlayForm_ExtraParametersDescription = "PlayForm_ExtraParametersDescription";

	/// <summary>
	/// SessionInfo keys make up the largest group in this class, with 31 members.
	/// </summary>
	public const string SessionInfo_Started = "SessionInfo_Started";
	public const string SessionInfo_Joined = "SessionInfo_Joined";
	public const string SessionInfo_SessionId = "SessionInfo_SessionId";
	public const string SessionInfo_Stop = "SessionInfo_Stop";
	public const string SessionInfo_Play = "SessionInfo_Play";
	public const string SessionInfo_LeaveSession = "SessionInfo_LeaveSession";
	public const string SessionInfo_StopSession = "SessionInfo_StopSession";
	public const string SessionInfo_SelectDevice = "SessionInfo_SelectDevice";
	public const string SessionInfo_NoMouseKeyboard = "SessionInfo_NoMouseKeyboard";
	public const string SessionInfo_VrHeadsetQuestion = "SessionInfo_VrHeadsetQuestion";
	public const string SessionInfo_StopSessionConfirmation = "SessionInfo_StopSessionConfirmation";
	public const string SessionInfo_SessionConnectionList = "SessionInfo_SessionConnectionList";
	/// <summary>
	/// The max connections warning and the max concurrent connections error are separate keys; the
	/// error comes as a Content and Title pair.
	/// </summary>
	public const string SessionInfo_MaxSessionConnectionsWarning = "SessionInfo_MaxSessionConnectionsWarning";
	public const string SessionInfo_MaxConcurrentConnectionsErrorContent = "SessionInfo_MaxConcurrentConnectionsErrorContent";
	public const string SessionInfo_MaxConcurrentConnectionsErrorTitle = "SessionInfo_MaxConcurrentConnectionsErrorTitle";
	/// <summary>
	/// The two copy keys are followed by CopiedTitle and CopiedContent pairs for the link and for
	/// the id, four keys in all.
	/// </summary>
	public const string SessionInfo_CopySessionId = "SessionInfo_CopySessionId";
	public const string SessionInfo_CopySessionLink = "SessionInfo_CopySessionLink";
	public const string SessionInfo_SessionLinkCopiedTitle = "SessionInfo_SessionLinkCopiedTitle";
	public const string SessionInfo_SessionLinkCopiedContent = "SessionInfo_SessionLinkCopiedContent";
	public const string SessionInfo_SessionIdCopiedTitle = "SessionInfo_SessionIdCopiedTitle";
	public const string SessionInfo_SessionIdCopiedContent = "SessionInfo_SessionIdCopiedContent";
	/// <summary>
	/// These tooltip keys match the Stop, Play, LeaveSession and StopSession keys above, one
	/// tooltip key for each.
	/// </summary>
	public const string SessionInfo_StopToolTip = "SessionInfo_StopToolTip";
	public const string SessionInfo_PlayToolTip = "SessionInfo_PlayToolTip";
	public const string SessionInfo_LeaveSessionToolTip = "SessionInfo_LeaveSessionToolTip";
	public const string SessionInfo_StopSessionTooltip = "SessionInfo_StopSessionTooltip";
	public const string SessionInfo_JoiningSessionMessage = "SessionInfo_JoiningSessionMessage";
	/// <summary>
	/// One StoppedMessageTitle key is followed by two stopped message keys, told apart by their
	/// ByOwner and ByNetwork suffixes.
	/// </summary>
	public const string SessionInfo_SessionStoppedMessageTitle = "SessionInfo_SessionStoppedMessageTitle";
	public const string SessionInfo_SessionStoppedByOwnerMessage = "SessionInfo_SessionStoppedByOwnerMessage";
	public const string SessionInfo_SessionStoppedByNetworkMessage = "SessionInfo_SessionStoppedByNetworkMessage";
	/// <summary>
	/// Two keys for copying the session link, told apart by their Disabled and NoApplication
	/// suffixes.
	/// </summary>
	public const string SessionInfo_CopySessionLinkDisabled = "SessionInfo_CopySessionLinkDisabled";
	public const string SessionInfo_CopySessionLinkNoApplication = "SessionInfo_CopySessionLinkNoApplication";

	/// <summary>
	/// SessionJoin_JoinSession differs from Sessions_JoinSession only in its prefix, yet each is a
	/// separate key.
	/// </summary>
	public const string SessionJoin_JoinSession = "SessionJoin_JoinSession";
	public const string SessionJoin_InsertId = "SessionJoin_InsertId";
	public const string SessionJoin_JoinToSession = "SessionJoin_JoinToSession";

	/// <summary>
	/// Sessions keys: the keys from LoadingSessions through DownloadingContent all use -ing verbs.
	/// </summary>
	public const string Sessions_NewSession = "Sessions_NewSession";
	public const string Sessions_JoinSession = "Sessions_JoinSession";
	public const string Sessions_LoadingSessions = "Sessions_LoadingSessions";
	public const string Sessions_CreatingSession = "Sessions_CreatingSession";
	public const string Sessions_JoiningSession = "Sessions_JoiningSession";
	public const string Sessions_StoppingSession = "Sessions_StoppingSession";
	public const string Sessions_LeavingSession = "Sessions_LeavingSession";
	public const string Sessions_CheckingUpdateContent = "Sessions_CheckingUpdateContent";
	public const string Sessions_UpdatingContent = "Sessions_UpdatingContent";
	public const string Sessions_DownloadingContent = "Sessions_DownloadingContent";
	public const string Sessions_SessionListJoin = "Sessions_SessionListJoin";
	/// <summary>
	/// The duplicated identifier keys come as Title and Content pairs, one pair for scene
	/// identifiers and one for application identifiers.
	/// </summary>
	public const string Sessions_DuplicatedSceneIdentifiersTitle = "Sessions_DuplicatedSceneIdentifiersTitle";
	public const string Sessions_DuplicatedSceneIdentifiersContent = "Sessions_DuplicatedSceneIdentifiersContent";
	public const string Sessions_DuplicatedApplicationIdentifiersTitle = "Sessions_DuplicatedApplicationIdentifiersTitle";
	public const string Sessions_DuplicatedApplicationIdentifiersContent = "Sessions_DuplicatedApplicationIdentifiersContent";
	public const string Sessions_InvalidContent = "Sessions_InvalidContent";
	public const string Sessions_JoinConnectionError = "Sessions_JoinConnectionError";
	public const string Sessions_JoinGeneralError = "Sessions_JoinGeneralError";
	/// <summary>
	/// The download content keys are spread across this block: Title and Message here, then a
	/// FreeSpaceError, with a Cancelled key a few entries below.
	/// </summary>
	public const string Sessions_DownloadContentTitle = "Sessions_DownloadContentTitle";
	public const string Sessions_DownloadContentMessage = "Sessions_DownloadContentMessage";
	public const string Sessions_DownloadFreeSpaceError = "Sessions_DownloadFreeSpaceError";
	public const string Sessions_ReadingContent = "Sessions_ReadingContent";
	/// <summary>
	/// Sessions_SessionId is separate from SessionInfo_SessionId, which has the same stem under
	/// another prefix.
	/// </summary>
	public const string Sessions_CreationDate = "Sessions_CreationDate";
	public const string Sessions_SessionId = "Sessions_SessionId";
	public const string Sessions_DownloadContentCancelled = "Sessions_DownloadContentCancelled";
	public const string Sessions_JoinServerErrorTitle = "Sessions_JoinServerErrorTitle";
	public const string Sessions_SessionCreationModeDescription = "Sessions_SessionCreationModeDescription";
	public const string Sessions_CreateSessionDisabledTooltip = "Sessions_CreateSessionDisabledTooltip";
	public const string Sessions_SessionStarted = "Sessions_SessionStarted";
	public const string Sessions_SessionNotStarted = "Sessions_SessionNotStarted";
	public const string Sessions_SessionApplication = "Sessions_SessionApplication";
	/// <summary>
	/// Two tag keys, one for each session kind named in their stems: Local and MultiLocation.
	/// </summary>
	public const string Sessions_LocalSessionTag = "Sessions_LocalSessionTag";
	public const string Sessions_MultiLocationSessionTag = "Sessions_MultiLocationSessionTag";
	public const string Sessions_CopySessionIdDisabled = "Sessions_CopySessionIdDisabled";
	public const string Sessions_StopLocalSessionConfirmation = "Sessions_StopLocalSessionConfirmation";

	/// <summary>
	/// Mode selection keys: a title and a general subtitle, then a Title and Subtitle pair for
	/// Local and another for Cloud, listed in mixed order.
	/// </summary>
	public const string Sessions_SessionModeSelectionTitle = "Sessions_SessionModeSelectionTitle";
	/// <summary>
	/// The four CreationReason keys are interleaved with the mode selection keys rather than
	/// grouped together.
	/// </summary>
	public const string Sessions_CreationReasonNoCloudVersion = "Sessions_CreationReasonNoCloudVersion";
	public const string Sessions_CreationReasonNotUpdatedApplication = "Sessions_CreationReasonNotUpdatedApplication";
	public const string Sessions_SessionModeSelectionSubtitle = "Sessions_SessionModeSelectionSubtitle";
	public const string Sessions_SessionModeSelectionLocalSubtitle = "Sessions_SessionModeSelectionLocalSubtitle";
	public const string Sessions_SessionModeSelectionCloudTitle = "Sessions_SessionModeSelectionCloudTitle";
	public const string Sessions_SessionModeSelectionCloudSubtitle = "Sessions_SessionModeSelectionCloudSubtitle";
	public const string Sessions_CreationReasonNetworkServiceHealth = "Sessions_CreationReasonNetworkServiceHealth";
	public const string Sessions_SessionApplicationNotUpdatedContent = "Sessions_SessionApplicationNotUpdatedContent";
	public const string Sessions_SessionModeSelectionLocalTitle = "Sessions_SessionModeSelectionLocalTitle";
	public const string Sessions_CreationReasonNoLocalUnrealSessions = "Sessions_CreationReasonNoLocalUnrealSessions";
	/// <summary>
	/// The last key, and the only one in the mode selection block that ends in Error.
	/// </summary>
	public const string Sessions_StartError = "Sessions_StartError";
}
