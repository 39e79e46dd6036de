// Stand-in for NetSparkleUpdater (not served): the enums, interfaces, events and data the updater uses.
namespace NetSparkleUpdater.Enums
{
    /// <summary>
    /// The library's UpdateStatus also has a UserSkipped value, which this stub lacks.
    /// </summary>
    public enum UpdateStatus { UpdateAvailable, UpdateNotAvailable, CouldNotDetermine }

    public enum SecurityMode { Unsafe, UseIfPossible, Strict, OnlyVerifySoftwareDownloads, OnlyVerifyAppCast }

    public enum ValidationResult { Invalid, Valid, Unchecked }

    public enum InstallUpdateFailureReason { FileNotFound, InvalidSignature, CouldNotStartInstaller }
}

namespace NetSparkleUpdater.Interfaces
{
    using NetSparkleUpdater.Enums;

    public interface ILogger
    {
        void PrintMessage(string message, params object[] arguments);
    }

    public interface ISignatureVerifier
    {
        SecurityMode SecurityMode { get; set; }
        bool HasValidKeyInformation();
        ValidationResult VerifySignature(string signature, byte[] dataToVerify);
        ValidationResult VerifySignatureOfFile(string signature, string binaryPath);
        ValidationResult VerifySignatureOfString(string signature, string data);
    }

    public interface IAppCastDataDownloader
    {
        Task<string> DownloadAndGetAppCastDataAsync(string url);
    }

    public interface IUpdateDownloader
    {
        event ItemDownloadProgressEvent DownloadProgressChanged;

        /// <summary>Downloads to the path; throws when the download fails.</summary>
        Task StartFileDownload(Uri uri, string downloadFilePath);
    }
}

namespace NetSparkleUpdater
{
    using NetSparkleUpdater.Enums;

    public delegate void DownloadEvent(object sender, string path);

    public delegate void ItemDownloadProgressEvent(object sender, AppCastItem? item, ItemDownloadProgressEventArgs args);

    public delegate void DownloadErrorEvent(AppCastItem item, string? path, Exception exception);

    public delegate void CloseApplication();

    public delegate bool InstallUpdateFailure(InstallUpdateFailureReason reason, string? path);

    public class ItemDownloadProgressEventArgs(int progressPercentage) : EventArgs
    {
        public int ProgressPercentage { get; } = progressPercentage;
    }

    /// <summary>One &lt;item&gt; of the appcast.</summary>
    public class AppCastItem
    {
        /// <summary>
        /// Only these four fields exist here; the library's AppCastItem carries more, such as the
        /// title, the release notes link and the target operating system.
        /// </summary>
        public string? Version { get; set; }
        public string? DownloadLink { get; set; }
        public string? DownloadSignature { get; set; }
        public long UpdateSize { get; set; }
    }

    public class UpdateInfo(UpdateStatus status, List<AppCastItem> updates)
    {
        public UpdateStatus Status { get; } = status;
        public List<AppCastItem> Updates { get; } = updates;
    }
}
