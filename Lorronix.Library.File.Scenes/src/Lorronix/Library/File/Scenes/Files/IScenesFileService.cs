/*
 * Declares a service contract for scene files, keyed by an identifier and version string pair,
 * covering metadata lookup, path resolution, file creation, extraction, existence checks, deletion
 * and backup.
 */
using FluentResults;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.File.Scenes.Files
{
    public interface IScenesFileService
    {
        IEnumerable<string> AvailableSceneExtensions { get; }

        string GetRootPath(bool isRelative);
        void UpdateMap();
        IEnumerable<SceneMetadata> GetAllMetadata();
        SceneMetadata GetMetadata(string identifier, string version);
        IEnumerable<string> GetLocalFilePaths();
        /// <summary>
        /// Asynchronous and cancellable through the token, and the task yields a string.
        /// </summary>
        Task<string> CreateFile(string originalFilePath, CancellationToken cancellationToken);
        /// <summary>
        /// The outcome comes back as a FluentResults ResultBase, so callers check its success flag
        /// and errors.
        /// </summary>
        ResultBase Extract(string identifier, string version);
        bool FileExists(string identifier, string version);
        string GetFilePath(string identifier, string version, bool isRelative);
        string GetDirectoryPath(string identifier, string version, bool isRelative);
        void DeleteFile(string identifier, string version, bool backup);
        void DeleteFileAtPath(string filePath, bool backup);
        void DeleteDirectories();
        bool BackupFile(string filePath);
    }
}
