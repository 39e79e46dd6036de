namespace Lorronix.Applications.Wpf.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Application {

        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorronix.Applications.Wpf.Resources.Application", typeof(Application).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get;
            set;
        }

        /// <summary>
        ///   Looks up a resource string, falling back to the given default value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("defaultValue")]
        internal static string GetResourceString(string resourceKey, string defaultValue = null) {
            return ResourceManager.GetString(resourceKey, Culture) ?? defaultValue;
        }

        /// <summary>
        ///   Returns the formatted resource string Extended Support.
        /// </summary>
        public static string ApplicationExtendedSupportVersion {
            get {
                return GetResourceString("ApplicationExtendedSupportVersion");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string The application version requires support in Extended
        ///Support mode.
        /// Depending on the playback mode, you may be able to download the Virtual File System (Library or
        ///Metadata) required
        /// to run and run the application. However, the engines associated with this Virtual File System,
        ///the connection between the Cloud and the User,
        /// maintenance, support, bugs, and security updates do not necessarily follow the usual support
        ///routines.
        ///
        ///As the last application version without such fixes, maintenance, and support added, all
        ///extended support applications must be used at your own risk.
        /// [rest of string was truncated]&quot;;.
        /// </summary>
        public static string ApplicationExtendedSupportVersionTooltip {
            get {
                return GetResourceString("ApplicationExtendedSupportVersionTooltip");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Not Found.
        /// </summary>
        public static string ApplicationNotFoundError {
            get {
                return GetResourceString("ApplicationNotFoundError");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Not Supported.
        /// </summary>
        public static string ApplicationNotSupportedVersion {
            get {
                return GetResourceString("ApplicationNotSupportedVersion");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string The application version is not within the currently
        ///supported versions for that Virtual File System (Library or Metadata).
        /// Depending on the playback mode, you may be able to download the Virtual File System (Library or
        ///Metadata) required
        /// to run and run the application. However, the engines associated with this Virtual File System,
        ///the connection between the Cloud and the User,
        /// maintenance, support, bugs, and security updates do not necessarily follow the usual support
        ///routines.
        ///
        /// [rest of string was truncated]&quot;;.
        /// </summary>
        public static string ApplicationNotSupportedVersionTooltip {
            get {
                return GetResourceString("ApplicationNotSupportedVersionTooltip");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Created by.
        /// </summary>
        public static string CreatedBy {
            get {
                return GetResourceString("CreatedBy");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Yes.
        /// </summary>
        public static string DeleteAccept {
            get {
                return GetResourceString("DeleteAccept");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Delete the Data Package (Virtual File System).
        /// Are you sure you want to proceed?.
        /// </summary>
        public static string DeleteConfirmation {
            get {
                return GetResourceString("DeleteConfirmation");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Confirmation.
        /// </summary>
        public static string DeleteConfirmationTitle {
            get {
                return GetResourceString("DeleteConfirmationTitle");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string An unexpected error occured while deleting.
        /// </summary>
        public static string DeleteError {
            get {
                return GetResourceString("DeleteError");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Delete the Data Package (Virtual File System) of {0}. Are you sure you want to proceed?.
        /// </summary>
        public static string DeleteTooltip {
            get {
                return GetResourceString("DeleteTooltip");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Description.
        /// </summary>
        public static string Description {
            get {
                return GetResourceString("Description");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Download.
        /// </summary>
        public static string Download {
            get {
                return GetResourceString("Download");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Yes.
        /// </summary>
        public static string DownloadAccept {
            get {
                return GetResourceString("DownloadAccept");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Version.
        /// </summary>
        public static string ApplicationVersion {
            get {
                return GetResourceString("ApplicationVersion");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Download the Data Package (Virtual File System).
        /// Are you sure you want to proceed?.
        /// </summary>
        public static string DownloadConfirmation {
            get {
                return GetResourceString("DownloadConfirmation");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Total.
        /// </summary>
        public static string FileSize {
            get {
                return GetResourceString("FileSize");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Confirmation.
        /// </summary>
        public static string DownloadConfirmationTitle {
            get {
                return GetResourceString("DownloadConfirmationTitle");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string DOWNLOADED.
        /// </summary>
        public static string DownloadedTag {
            get {
                return GetResourceString("DownloadedTag");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string An unexpected error occured while downloading.
        /// </summary>
        public static string DownloadError {
            get {
                return GetResourceString("DownloadError");
            }
        }

        /// <summary>
        ///   Returns the resource string for the download progress format.
        /// </summary>
        public static string DownloadProgressFormat {
            get {
                return GetResourceString("DownloadProgressFormat");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Application is encrypted.
        /// Access requires the appropriate decryption key to be imported.
        /// .
        /// </summary>
        public static string EncryptedApplicationIconTooltip {
            get {
                return GetResourceString("EncryptedApplicationIconTooltip");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string All.
        /// </summary>
        public static string FilterAll {
            get {
                return GetResourceString("FilterAll");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Downloaded.
        /// </summary>
        public static string FilterDownloaded {
            get {
                return GetResourceString("FilterDownloaded");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Not Downloaded.
        /// </summary>
        public static string FilterNotDownloaded {
            get {
                return GetResourceString("FilterNotDownloaded");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Recently Used.
        /// </summary>
        public static string FilterRecentlyUsed {
            get {
                return GetResourceString("FilterRecentlyUsed");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Filters.
        /// </summary>
        public static string Filters {
            get {
                return GetResourceString("Filters");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Languages.
        /// </summary>
        public static string Languages {
            get {
                return GetResourceString("Languages");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string INSTALLED.
        /// </summary>
        public static string LocallyAddedTag {
            get {
                return GetResourceString("LocallyAddedTag");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string More Info.
        /// </summary>
        public static string MoreInfo {
            get {
                return GetResourceString("MoreInfo");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Name.
        /// </summary>
        public static string Name {
            get {
                return GetResourceString("Name");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string No applications found.
        /// Connect to an application to add other applications available in that connection..
        /// </summary>
        public static string NoApplications {
            get {
                return GetResourceString("NoApplications");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string No description available.
        /// </summary>
        public static string NoDescriptionAvailable {
            get {
                return GetResourceString("NoDescriptionAvailable");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string No matching applications.
        /// Clear or modify filters..
        /// </summary>
        public static string NoFilteredApplications {
            get {
                return GetResourceString("NoFilteredApplications");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string No new updates are available..
        /// </summary>
        public static string NoUpdatesAvailable {
            get {
                return GetResourceString("NoUpdatesAvailable");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string RECENTLY USED.
        /// </summary>
        public static string RecentlyUsedTag {
            get {
                return GetResourceString("RecentlyUsedTag");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Refresh.
        /// </summary>
        public static string Refresh {
            get {
                return GetResourceString("Refresh");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Refresh application list.
        /// </summary>
        public static string RefreshTooltip {
            get {
                return GetResourceString("RefreshTooltip");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Subtitle.
        /// </summary>
        public static string Subtitle {
            get {
                return GetResourceString("Subtitle");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Tags.
        /// </summary>
        public static string Tags {
            get {
                return GetResourceString("Tags");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Titles.
        /// </summary>
        public static string TitlePlural {
            get {
                return GetResourceString("TitlePlural");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Update.
        /// </summary>
        public static string Update {
            get {
                return GetResourceString("Update");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Yes.
        /// </summary>
        public static string UpdateAccept {
            get {
                return GetResourceString("UpdateAccept");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string UPDATE AVAILABLE.
        /// </summary>
        public static string UpdateAvailableTag {
            get {
                return GetResourceString("UpdateAvailableTag");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Update the Data Package (Virtual File System).
        /// Are you sure you want to proceed?.
        /// </summary>
        public static string UpdateConfirmation {
            get {
                return GetResourceString("UpdateConfirmation");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Confirmation.
        /// </summary>
        public static string UpdateConfirmationTitle {
            get {
                return GetResourceString("UpdateConfirmationTitle");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string An unexpected error occured while updating.
        /// </summary>
        public static string UpdateError {
            get {
                return GetResourceString("UpdateError");
            }
        }

        /// <summary>
        ///   Returns the resource string for the update progress format.
        /// </summary>
        public static string UpdateProgressFormat {
            get {
                return GetResourceString("UpdateProgressFormat");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Engine.
        /// </summary>
        public static string Engine {
            get {
                return GetResourceString("Engine");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Lorronix.
        /// </summary>
        public static string LorronixVersion {
            get {
                return GetResourceString("LorronixVersion");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string This action is disabled while an active session is in progress..
        /// </summary>
        public static string ActionDisabledWhileInSession {
            get {
                return GetResourceString("ActionDisabledWhileInSession");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Cancel Download.
        /// </summary>
        public static string CancelDownload {
            get {
                return GetResourceString("CancelDownload");
            }
        }

        /// <summary>
        ///   Returns the formatted resource string Downloading....
        /// </summary>
        public static string DownloadProgress {
            get {
                return GetResourceString("DownloadProgress");
            }
        }
    }
}
