namespace Lorronix.Player.Library.Resources {
    internal static class Sessions {
        private static System.Resources.ResourceManager s_resourceManager;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return s_resourceManager ?? (s_resourceManager = new System.Resources.ResourceManager(typeof(Sessions)));
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture
        {
            get;
            set;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null)
        {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        public static string NewSession => GetResourceString("NewSession");

        public static string JoinSession => GetResourceString("JoinSession");

        public static string LoadingSessions => GetResourceString("LoadingSessions");

        public static string CreatingSession => GetResourceString("CreatingSession");

        public static string JoiningSession => GetResourceString("JoiningSession");

        public static string StoppingSession => GetResourceString("StoppingSession");

        public static string LeavingSession => GetResourceString("LeavingSession");

        public static string CheckingUpdateContent => GetResourceString("CheckingUpdateContent");

        public static string UpdatingContent => GetResourceString("UpdatingContent");

        public static string DownloadingContent => GetResourceString("DownloadingContent");

        public static string SessionListJoin => GetResourceString("SessionListJoin");

        public static string DuplicatedSceneIdentifiersTitle => GetResourceString("DuplicatedSceneIdentifiersTitle");

        public static string DuplicatedSceneIdentifiersContent => GetResourceString("DuplicatedSceneIdentifiersContent");

        public static string DuplicatedApplicationIdentifiersTitle => GetResourceString("DuplicatedApplicationIdentifiersTitle");

        public static string DuplicatedApplicationIdentifiersContent => GetResourceString("DuplicatedApplicationIdentifiersContent");

        public static string InvalidContent => GetResourceString("InvalidContent");

        public static string JoinConnectionError => GetResourceString("JoinConnectionError");

        public static string JoinGeneralError => GetResourceString("JoinGeneralError");

        public static string DownloadContentTitle => GetResourceString("DownloadContentTitle");

        public static string DownloadContentMessage => GetResourceString("DownloadContentMessage");

        public static string DownloadFreeSpaceError => GetResourceString("DownloadFreeSpaceError");

        public static string ReadingContent => GetResourceString("ReadingContent");

        public static string CreationDate => GetResourceString("CreationDate");

        public static string SessionId => GetResourceString("SessionId");

        public static string DownloadContentCancelled => GetResourceString("DownloadContentCancelled");

        public static string JoinServerErrorTitle => GetResourceString("JoinServerErrorTitle");

        public static string SessionCreationModeDescription => GetResourceString("SessionCreationModeDescription");

        public static string CreateSessionDisabledTooltip => GetResourceString("CreateSessionDisabledTooltip");

        public static string SessionStarted => GetResourceString("SessionStarted");

        public static string SessionNotStarted => GetResourceString("SessionNotStarted");

        public static string SessionApplication => GetResourceString("SessionApplication");

        public static string LocalSessionTag => GetResourceString("LocalSessionTag");

        public static string MultiLocationSessionTag => GetResourceString("MultiLocationSessionTag");

        public static string CopySessionIdDisabled => GetResourceString("CopySessionIdDisabled");

        public static string StopLocalSessionConfirmation => GetResourceString("StopLocalSessionConfirmation");

        public static string SessionModeSelectionTitle => GetResourceString("SessionModeSelectionTitle");

        public static string CreationReasonNoCloudVersion => GetResourceString("CreationReasonNoCloudVersion");

        public static string CreationReasonNotUpdatedApplication => GetResourceString("CreationReasonNotUpdatedApplication");

        public static string SessionModeSelectionSubtitle => GetResourceString("SessionModeSelectionSubtitle");

        public static string SessionModeSelectionLocalSubtitle => GetResourceString("SessionModeSelectionLocalSubtitle");

        public static string SessionModeSelectionCloudTitle => GetResourceString("SessionModeSelectionCloudTitle");

        public static string SessionModeSelectionCloudSubtitle => GetResourceString("SessionModeSelectionCloudSubtitle");

        public static string CreationReasonNetworkServiceHealth => GetResourceString("CreationReasonNetworkServiceHealth");

        public static string SessionApplicationNotUpdatedContent => GetResourceString("SessionApplicationNotUpdatedContent");

        public static string SessionModeSelectionLocalTitle => GetResourceString("SessionModeSelectionLocalTitle");
        
        public static string CreationReasonNoLocalUnrealSessions => GetResourceString("CreationReasonNoLocalUnrealSessions");

        public static string StartError => GetResourceString("StartError");
    }
}
