// Stand-in for NetSparkleUpdater (not served): reads the appcast (Sparkle RSS), compares its item versions with the
// reference assembly's, downloads an update, checks its signature and starts it as the installer (a .sh one through /bin/sh).
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

public class SparkleUpdater(string appcast, ISignatureVerifier signatureVerifier, string? referenceAssembly)
{
    private static readonly XNamespace s_sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";

    public IAppCastDataDownloader? AppCastDataDownloader { get; set; }
    public IUpdateDownloader? UpdateDownloader { get; set; }
    public string? TmpDownloadFilePath { get; set; }
    public ILogger? LogWriter { get; set; }
    public string? CustomInstallerArguments { get; set; }

    public event DownloadEvent? DownloadStarted;
    public event ItemDownloadProgressEvent? DownloadMadeProgress;
    public event DownloadEvent? DownloadFinished;
    public event DownloadErrorEvent? DownloadHadError;
    public event CloseApplication? CloseApplication;
    public event InstallUpdateFailure? InstallUpdateFailed;

    public async Task<UpdateInfo> CheckForUpdatesQuietly()
    {
        try
        {
            var data = await (AppCastDataDownloader ?? new WebRequestAppCastDataDownloader()).DownloadAndGetAppCastDataAsync(appcast);
            var current = GetCurrentVersion();
            // Items are filtered by version only; the library's check also drops items meant for
            // another operating system and versions the user chose to skip.
            var updates = ParseAppCast(data)
                .Where(item => Version.TryParse(item.Version, out var version) && version > current)
                .OrderByDescending(item => Version.Parse(item.Version!))
                .ToList();
            LogWriter?.PrintMessage("Current version {0}, {1} newer item(s) in {2}", current, updates.Count, appcast);
            return new UpdateInfo(updates.Count > 0 ? UpdateStatus.UpdateAvailable : UpdateStatus.UpdateNotAvailable, updates);
        }
        catch (Exception exception) when (exception is HttpRequestException or System.Xml.XmlException or IOException)
        {
            LogWriter?.PrintMessage("Could not read the appcast {0}: {1}", appcast, exception.Message);
            return new UpdateInfo(UpdateStatus.CouldNotDetermine, []);
        }
    }

    public Task<string> GetDownloadPathForAppCastItem(AppCastItem item)
    {
        var fileName = Path.GetFileName(new Uri(new Uri(appcast), item.DownloadLink).LocalPath);
        return Task.FromResult(Path.Combine(string.IsNullOrEmpty(TmpDownloadFilePath) ? Path.GetTempPath() : TmpDownloadFilePath, fileName));
    }

    public async Task InitAndBeginDownload(AppCastItem item)
    {
        var path = await GetDownloadPathForAppCastItem(item);
        var downloader = UpdateDownloader ?? new WebFileDownloader(LogWriter ?? new NullLogger());
        ItemDownloadProgressEvent progress = (sender, _, args) => DownloadMadeProgress?.Invoke(sender, item, args);
        downloader.DownloadProgressChanged += progress;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            DownloadStarted?.Invoke(this, path);
            await downloader.StartFileDownload(new Uri(new Uri(appcast), item.DownloadLink), path);
            if (signatureVerifier.VerifySignatureOfFile(item.DownloadSignature!, path) == ValidationResult.Invalid)
            {
                File.Delete(path);
                throw new InvalidDataException($"The signature of {path} is not valid.");
            }
        }
        catch (Exception exception) when (exception is HttpRequestException or IOException or InvalidDataException or UnauthorizedAccessException)
        {
            LogWriter?.PrintMessage("Download failed: {0}", exception.Message);
            DownloadHadError?.Invoke(item, path, exception);
            return;
        }
        finally
        {
            downloader.DownloadProgressChanged -= progress;
        }

        DownloadFinished?.Invoke(this, path);
    }

    public Task InstallUpdate(AppCastItem item, string path)
    {
        if (!File.Exists(path))
        {
            InstallUpdateFailed?.Invoke(InstallUpdateFailureReason.FileNotFound, path);
        }
        else if (signatureVerifier.VerifySignatureOfFile(item.DownloadSignature!, path) == ValidationResult.Invalid)
        {
            InstallUpdateFailed?.Invoke(InstallUpdateFailureReason.InvalidSignature, path);
        }
        else
        {
            try
            {
                var startInfo = Path.GetExtension(path) == ".sh"
                    ? new ProcessStartInfo("/bin/sh", $"\"{path}\" {CustomInstallerArguments}")
                    : new ProcessStartInfo(path, CustomInstallerArguments ?? string.Empty);
                // The installer starts right away and the application is then asked to close; the
                // library instead runs it through a generated script that waits for the
                // application to exit first.
                Process.Start(startInfo)?.Dispose();
            }
            catch (Exception exception) when (exception is System.ComponentModel.Win32Exception or InvalidOperationException)
            {
                LogWriter?.PrintMessage("Could not start the installer {0}: {1}", path, exception.Message);
                InstallUpdateFailed?.Invoke(InstallUpdateFailureReason.CouldNotStartInstaller, path);
                return Task.CompletedTask;
            }

            CloseApplication?.Invoke();
        }

        return Task.CompletedTask;
    }

    private Version GetCurrentVersion()
    {
        var assembly = string.IsNullOrEmpty(referenceAssembly)
            ? Assembly.GetEntryAssembly()!.GetName()
            : File.Exists(referenceAssembly) ? AssemblyName.GetAssemblyName(referenceAssembly) : new AssemblyName(referenceAssembly!);
        return assembly.Version ?? Assembly.Load(assembly).GetName().Version!;
    }

    private static IEnumerable<AppCastItem> ParseAppCast(string data) =>
        XDocument.Parse(data).Descendants("item").Select(item =>
        {
            var enclosure = item.Element("enclosure");
            return new AppCastItem
            {
                Version = (string?)enclosure?.Attribute(s_sparkle + "version") ?? item.Element(s_sparkle + "version")?.Value,
                DownloadLink = (string?)enclosure?.Attribute("url"),
                DownloadSignature = (string?)enclosure?.Attribute(s_sparkle + "edSignature") ?? (string?)enclosure?.Attribute(s_sparkle + "signature"),
                UpdateSize = long.TryParse((string?)enclosure?.Attribute("length"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var size) ? size : 0,
            };
        }).Where(item => item.DownloadLink is not null);

    private sealed class NullLogger : ILogger
    {
        public void PrintMessage(string message, params object[] arguments) { }
    }
}
