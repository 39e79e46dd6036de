namespace Lorronix.Applications.Wpf.Resources {
    
    
    internal static class Sessions {
        
        private static global::System.Resources.ResourceManager s_resourceManager;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return s_resourceManager ?? (s_resourceManager = new global::System.Resources.ResourceManager(typeof(Sessions)));
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentCulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get;
            set;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull(nameof(defaultValue))]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) =>
                ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;

        /// <summary>
        ///   Looks up a localized string similar to This session is active. Tap now to continue the work..
        /// </summary>
        public static string ActiveSessionSubtitle {
            get {
                return GetResourceString("ActiveSessionSubtitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Active session.
        /// </summary>
        public static string ActiveSessionTitle {
            get {
                return GetResourceString("ActiveSessionTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application selection required. Please make a selection to continue.
        /// </summary>
        public static string ApplicationSelectionSubtitle {
            get {
                return GetResourceString("ApplicationSelectionSubtitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application selection.
        /// </summary>
        public static string ApplicationSelectionTitle {
            get {
                return GetResourceString("ApplicationSelectionTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy session id.
        /// </summary>
        public static string CopySessionId {
            get {
                return GetResourceString("CopySessionId");
            }
        }
        public static string CopySessionIdNoApplication => GetResourceString("CopySessionIdNoApplication");
        
        /// <summary>
        ///   Looks up a localized string similar to Please provide a session identifier to create a new session..
        /// </summary>
        public static string CreateNewSessionSubtitle {
            get {
                return GetResourceString("CreateNewSessionSubtitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create new session.
        /// </summary>
        public static string CreateNewSessionTitle {
            get {
                return GetResourceString("CreateNewSessionTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The session is not disconnected.
        /// </summary>
        public static string CreateSessionDisabledTooltip => GetResourceString("CreateSessionDisabledTooltip");
        
        /// <summary>
        ///   Looks up a localized string similar to Insert token.
        /// </summary>
        public static string InsertToken => GetResourceString("InsertToken");
        
        /// <summary>
        ///   Looks up a localized string similar to Could not join the session. Please try again later.
        /// </summary>
        public static string JoinGeneralError {
            get {
                return GetResourceString("JoinGeneralError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join session.
        /// </summary>
        public static string JoinServerErrorTitle {
            get {
                return GetResourceString("JoinServerErrorTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join {0}.
        /// </summary>
        public static string JoinSession {
            get {
                return GetResourceString("JoinSession");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The session identifier is not shown as a security measure.
        /// </summary>
        public static string JoinSessionDisclaimer => GetResourceString("JoinSessionDisclaimer");
        
        /// <summary>
        ///   Looks up a localized string similar to Please provide the required data below to join a session..
        /// </summary>
        public static string JoinSessionSubtitle {
            get {
                return GetResourceString("JoinSessionSubtitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join session.
        /// </summary>
        public static string JoinSessionTitle {
            get {
                return GetResourceString("JoinSessionTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Leave {0}.
        /// </summary>
        public static string LeaveSession => GetResourceString("LeaveSession");
        
        /// <summary>
        ///   Looks up a localized string similar to Do you really want to leave the current session?.
        /// </summary>
        public static string LeaveSessionConfirmation {
            get {
                return GetResourceString("LeaveSessionConfirmation");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error whilst leaving the session. Please try again later. If the problem persists, please contact your administrator..
        /// </summary>
        public static string LeaveSessionError => GetResourceString("LeaveSessionError");
        
        /// <summary>
        ///   Looks up a localized string similar to As the limit has been exceeded, the session might have been terminated by the server.
        /// </summary>
        public static string MaxSessionConnectionsWarning => GetResourceString("MaxSessionConnectionsWarning");
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error loading the sessions. Please try again later.
        /// </summary>
        public static string RefreshSessionsError {
            get {
                return GetResourceString("RefreshSessionsError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This field is required..
        /// </summary>
        public static string RequiredFieldError {
            get {
                return GetResourceString("RequiredFieldError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select application.
        /// </summary>
        public static string SelectApplication {
            get {
                return GetResourceString("SelectApplication");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download.
        /// </summary>
        public static string SessionApplicationDownload {
            get {
                return GetResourceString("SessionApplicationDownload");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application.
        /// </summary>
        public static string SessionApplicationLabel {
            get {
                return GetResourceString("SessionApplicationLabel");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} is currently not downloaded. Do you want to download and launch the application now?.
        /// </summary>
        public static string SessionApplicationNotDownloadedContent {
            get {
                return GetResourceString("SessionApplicationNotDownloadedContent");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application is currently not downloaded..
        /// </summary>
        public static string SessionApplicationNotDownloadedTitle {
            get {
                return GetResourceString("SessionApplicationNotDownloadedTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application is not up-to-date..
        /// </summary>
        public static string SessionApplicationNotUpdatedTitle {
            get {
                return GetResourceString("SessionApplicationNotUpdatedTitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip update.
        /// </summary>
        public static string SessionApplicationSkipUpdate {
            get {
                return GetResourceString("SessionApplicationSkipUpdate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update and launch.
        /// </summary>
        public static string SessionApplicationUpdate {
            get {
                return GetResourceString("SessionApplicationUpdate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not create the session. Please try again later.
        /// </summary>
        public static string SessionCreationError {
            get {
                return GetResourceString("SessionCreationError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The session id was copied to your clipboard. Please share it with all users you wish to join the session..
        /// </summary>
        public static string SessionIdCopiedContent {
            get {
                return GetResourceString("SessionIdCopiedContent");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session id  copied..
        /// </summary>
        public static string SessionIdCopiedTitle {
            get {
                return GetResourceString("SessionIdCopiedTitle");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Session identifier.
        /// </summary>
        public static string SessionIdentifierPlaceholder {
            get {
                return GetResourceString("SessionIdentifierPlaceholder");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection list:.
        /// </summary>
        public static string SessionInfoConnectionList {
            get {
                return GetResourceString("SessionInfoConnectionList");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session id:.
        /// </summary>
        public static string SessionInfoSessionId {
            get {
                return GetResourceString("SessionInfoSessionId");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected application is currently not downloaded. Do you want to download and launch the application now?.
        /// </summary>
        public static string SessionJoinApplicationNotDownloadedContent {
            get {
                return GetResourceString("SessionJoinApplicationNotDownloadedContent");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected application is not up-to-date..
        /// </summary>
        public static string SessionJoinApplicationNotUpdatedContent {
            get {
                return GetResourceString("SessionJoinApplicationNotUpdatedContent");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Available sessions:.
        /// </summary>
        public static string SessionList {
            get {
                return GetResourceString("SessionList");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You can join an existing session or create a new one..
        /// </summary>
        public static string SessionListSubtitle {
            get {
                return GetResourceString("SessionListSubtitle");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sessions.
        /// </summary>
        public static string SessionsListNoSessionAvailable {
            get {
                return GetResourceString("SessionsListNoSessionAvailable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop {0}.
        /// </summary>
        public static string StopSession => GetResourceString("StopSession");
        
        /// <summary>
        ///   Looks up a localized string similar to Could not stop the session. Please re-launch the application or contact your administrator..
        /// </summary>
        public static string StopSessionError {
            get {
                return GetResourceString("StopSessionError");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sessions.
        /// </summary>
        public static string TitlePlural {
            get {
                return GetResourceString("TitlePlural");
            }
        }


        /// <summary>
        ///   Looks up a localized string similar to Create or join session.
        /// </summary>
        public static string CreateJoinSession {
            get => GetResourceString("CreateJoinSession");
        }

        /// <summary>
        ///   Looks up a localized string similar to Create session.
        /// </summary>
        public static string CreateSession {
            get => GetResourceString("CreateSession");
        }

        /// <summary>
        ///   Looks up a localized string similar to Session without application.
        /// </summary>
        public static string SessionWithoutApplicationMessage {
            get => GetResourceString("SessionWithoutApplicationMessage");
        }
    }
}
