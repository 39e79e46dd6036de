/*
 * Declares operations on application package files addressed by identifier and version: building a
 * map, reading metadata, resolving paths either absolute or relative, creating files from a source
 * path, and deleting or backing them up.
 */
using Lorronix.Metadata.Applications;

namespace Lorronix.Library.File.Applications.Files;

public interface IApplicationsFileService
{
    IEnumerable<string> AvailableApplicationExtensions { get; }

    string GetRootPath(bool isRelative);

    Task<FluentResults.ResultBase> UpdateMap(CancellationToken cancellationToken);

    IEnumerable<ApplicationMetadata> GetAllMetadata();

    ApplicationMetadata GetMetadata(string identifier, string version);

    IEnumerable<string> GetLocalFilePaths();

    /// <summary>
    /// Success or failure comes back as a FluentResults result carrying a string, which callers
    /// must check before reading its value.
    /// </summary>
    Task<FluentResults.Result<string>> CreateFile(
        string originalFilePath, CancellationToken cancellationToken);

    bool FileExists(string identifier, string version);

    string GetFilePath(string identifier, string version, bool isRelative);

    string GetDirectoryPath(string identifier, string version, bool isRelative);

    void DeleteFile(string identifier, string version, bool backup);

    void DeleteFileAtPath(string filePath, bool backup);

    bool BackupFile(string filePath);
}
