/*
 * Works out which files of the current session (its application file plus each scene file) are
 * missing locally or out of date against their cloud copies, and either downloads them or reports
 * their names and remote sizes. GetSessionFiles builds the candidate items and FindFilesToUpdate
 * narrows them to missing or changed ones. Update passes that result to UpdateFiles, while
 * GetUpdateContentInfo pairs it with GetRemoteFileSizes. Each download lands in a temporary file,
 * is handed to the application or scene file service, and has its ETag written against the
 * resulting local path. SessionContentUpdatedEvent carries the session's application and scenes.
 */
using Lorronix.Applications.Sessions.Data;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Lorronix.Library.Sessions.Data;
using System.Threading.Tasks;
using System;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Files;
using Lorronix.Library.File.Applications.Files;

using System.IO;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Sessions.Events;
using Lorronix.Library.Sessions.Services;
using Lorronix.Library.Content;
using Prism.Events;
using System.Text;

namespace Lorronix.Applications.Sessions.Cloud;

internal sealed class DefaultCloudContentDownloaderService : ICloudContentDownloaderService
{
    private readonly ISessionConsumerService _sessionService;
    private readonly IApplicationsFileService _applicationsFileService;
    private readonly IScenesFileService _scenesFileService;
    private readonly IFileService _fileService;
    private readonly ICloudContentService _cloudContentService;
    private readonly IEventAggregator _eventAggregator;
    
    /// <summary>
    /// Builds the IProgress that UpdateFiles hands to each download; the default wraps the handler
    /// in Progress&lt;float&gt;, and the internal setter lets another implementation be supplied.
    /// </summary>
    internal Func<Action<float>, IProgress<float>> ProgressCreator { get; set; } = handler => new Progress<float>(handler);
    
    public DefaultCloudContentDownloaderService(ISessionConsumerService sessionService, IApplicationsFileService applicationsFileService, IScenesFileService scenesFileService, IFileService fileService, ICloudContentService cloudContentService, IEventAggregator eventAggregator)
    {
        _sessionService = sessionService;
        _applicationsFileService = applicationsFileService;
        _scenesFileService = scenesFileService;
        _fileService = fileService;
        _cloudContentService = cloudContentService;
        _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// Returns true when nothing was out of date or every download succeeded, and false as soon as
    /// one download reports failure; the content-updated event is published in both cases.
    /// </summary>
    public async Task<bool> Update(IProgress<SessionFileProgress> sessionFileProgress, CancellationToken cancellationToken)
    {
        IEnumerable<UpdateItem> allItems = GetSessionFiles();
        IEnumerable<UpdateItem> updateItems = await FindFilesToUpdate(allItems, cancellationToken);
        
        bool success = true;

        if (updateItems.Any())
        {
            success = await UpdateFiles(updateItems, sessionFileProgress, cancellationToken);   
        }

        NotifyContentUpdated();

        return success;
    }

    /// <summary>
    /// The application item always comes first, followed by the scenes in session order, so
    /// downloads and reports follow that order.
    /// </summary>
    private IEnumerable<UpdateItem> GetSessionFiles()
    {
        List<UpdateItem> items = new List<UpdateItem>();

        string applicationFileName = _sessionService.Session.Application.FileName;
        string applicationRemoteFilePath = applicationFileName;
        UpdateItem applicationUpdateItem = new UpdateItem(
            UpdateItemType.Application,
            _sessionService.Session.Application.Identifier,
            applicationFileName,
            applicationRemoteFilePath
        );
        
        items.Add(applicationUpdateItem);

        foreach (SceneSessionData sceneSession in _sessionService.Session.Scenes)
        {
            string sceneFileName = sceneSession.FileName;
            // Scene paths sit under a folder named after the application file without its
            // extension, e.g. application "Plant.dat" and scene "Hall.dat" give "Plant/Hall.dat";
            // the application's own remote path is just its file name.
            string sceneRemoteFilePath = Path.GetFileNameWithoutExtension(_sessionService.Session.Application.FileName) + "/" + sceneFileName;
            UpdateItem sceneUpdateItem = new UpdateItem(UpdateItemType.Scene, sceneSession.Identifier, sceneFileName, sceneRemoteFilePath);
            
            items.Add(sceneUpdateItem);
        }

        return items;
    }
    
    /// <summary>
    /// Keeps the input order and adds an item when no local file exists for its identifier or when
    /// the cloud service reports the remote file has changed; an unknown item type throws
    /// NotSupportedException.
    /// </summary>
    private async Task<IEnumerable<UpdateItem>> FindFilesToUpdate(IEnumerable<UpdateItem> updateItems, CancellationToken cancellationToken)
    {
        List<UpdateItem> missingUpdateItems = new List<UpdateItem>();
        
        foreach (UpdateItem updateItem in updateItems)
        {
            string remoteFilePath = await _cloudContentService.GetActualFilePath(updateItem.RemoteFilePath, cancellationToken);
            
            string localFilePath;
            
            switch (updateItem.Type)
            {
                case UpdateItemType.Application:
                {
                    if (!_applicationsFileService.FileExists(updateItem.Identifier))
                    {
                        missingUpdateItems.Add(updateItem);
                        // With no local file there is nothing to compare, so the item is queued
                        // and the update check is skipped.
                        continue;
                    }
                    localFilePath = _applicationsFileService.GetFilePath(updateItem.Identifier, false);
                    break;
                }
                case UpdateItemType.Scene:
                {
                    if (!_scenesFileService.FileExists(updateItem.Identifier))
                    {
                        missingUpdateItems.Add(updateItem);
                        continue;
                    }
                    localFilePath = _scenesFileService.GetFilePath(updateItem.Identifier, false);
                    break;
                }
                default:
                {
                    throw new NotSupportedException();
                }
            }
            
            bool hasUpdates = await _cloudContentService.FileHasUpdates(remoteFilePath, localFilePath, cancellationToken);
            
            if (hasUpdates)
            {
                missingUpdateItems.Add(updateItem);
            }
        }

        return missingUpdateItems;
    }
    
    /// <summary>
    /// Returns one size per item in the same order, so GetUpdateContentInfo can match sizes to
    /// items by position.
    /// </summary>
    private async Task<IReadOnlyList<long>> GetRemoteFileSizes(IEnumerable<UpdateItem> updateItems, CancellationToken cancellationToken)
    {
        List<long> size = new List<long>();

        foreach (UpdateItem updateItem in updateItems)
        {
            string remoteFilePath = await _cloudContentService.GetActualFilePath(updateItem.RemoteFilePath, cancellationToken);
            size.Add(await _cloudContentService.GetFileSize(remoteFilePath, cancellationToken));
        }

        return size;
    }
    
    /// <summary>
    /// Downloads items one by one and stops at the first failed download, leaving files already
    /// installed in place and later ones untouched.
    /// </summary>
    private async Task<bool> UpdateFiles(IEnumerable<UpdateItem> updateItems, IProgress<SessionFileProgress> sessionFileProgress, CancellationToken cancellationToken)
    {
        // fileName and currentFileIndex are captured by the progress callback and reassigned on
        // each iteration, so each report uses their values when the callback runs.
        string fileName = string.Empty;
        
        int currentFileIndex = 0;
        int totalFiles = updateItems.Count();
        
        IProgress<float> progress = ProgressCreator(value =>
        {
            // The per-file value (0 to 100) is folded into an overall percentage, e.g. with 4
            // files, the third (index 2) at 50 gives (200 + 50) / 4 = 62.5.
            float totalProgress = (100 * currentFileIndex + value) / totalFiles;
            string decodedFileName = UrlTools.PathDecode(fileName);
            
            sessionFileProgress.Report(new SessionFileProgress
            {
                FileName = decodedFileName,
                CurrentFile = currentFileIndex + 1,
                TotalFiles = totalFiles,
                Progress = totalProgress
            });
        });

        bool success = true;
        int index = 0;
        
        foreach (UpdateItem updateItem in updateItems)
        {
            currentFileIndex = index;
            
            string remoteFilePath = await _cloudContentService.GetActualFilePath(updateItem.RemoteFilePath, cancellationToken);
            fileName = updateItem.FileName;
            
            // A new GUID gives each download its own temporary name, while the item's extension is
            // kept.
            string tempFilePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}{Path.GetExtension(updateItem.FileName)}");

            (bool Success, string ETag) data = await _cloudContentService.Download(remoteFilePath, tempFilePath, progress, cancellationToken);
            
            success = data.Success;
            
            // Returns false without creating a local file for this item; index is not advanced.
            if (!success)
            {
                break;
            }
            
            string localPath;
            
            switch (updateItem.Type)
            {
                case UpdateItemType.Application:
                {
                    localPath = await _applicationsFileService.CreateFile(tempFilePath, cancellationToken);
                    break;
                }
                case UpdateItemType.Scene:
                {
                    localPath = await _scenesFileService.CreateFile(tempFilePath, cancellationToken);
                    break;
                }
                default:
                {
                    throw new NotSupportedException();
                }
            }
            
            // The ETag returned by Download is stored against the path produced by CreateFile, not
            // against the temporary file.
            await _cloudContentService.WriteLocalETag(localPath, data.ETag, cancellationToken);
            
            // The temporary file is removed only after CreateFile has produced the local copy.
            File.Delete(tempFilePath);
            
            index++;
        }

        return success;
    }

    /// <summary>
    /// Reports each out-of-date file by its name without extension and its remote size in bytes,
    /// without downloading anything.
    /// </summary>
    public async Task<IEnumerable<ContentInfo>> GetUpdateContentInfo(CancellationToken cancellationToken)
    {
        IEnumerable<UpdateItem> locations = GetSessionFiles();
        IEnumerable<UpdateItem> missingUpdateItems = await FindFilesToUpdate(locations, cancellationToken);
        IReadOnlyList<long> sizes = await GetRemoteFileSizes(missingUpdateItems, cancellationToken);

        List<ContentInfo> info = new List<ContentInfo>();
        
        int remoteFileIndex = 0;

        foreach (UpdateItem updateItem in missingUpdateItems)
        {
            var contentInfo = new ContentInfo
            {
                Name = Path.GetFileNameWithoutExtension(updateItem.FileName),
                Size = sizes[remoteFileIndex]
            };

            info.Add(contentInfo);
            
            remoteFileIndex++;
        }

        // The event is published here only when the returned list is empty; otherwise no event is
        // raised.
        if (!missingUpdateItems.Any())
        {
            NotifyContentUpdated();
        }
        
        return info;
    }
    
    private void NotifyContentUpdated()
    {
        _eventAggregator.GetEvent<SessionContentUpdatedEvent>().Publish((_sessionService.Session.Application, _sessionService.Session.Scenes));
    }

    public bool HasFreeSpaceToDownload(long size)
    {
        return _fileService.HasFreeSpaceToDownload(size);
    }

    /// <summary>
    /// Returns an empty string for empty contents; otherwise the header is built from the total
    /// size and each item follows on its own line, e.g. sizes 100 and 250 give
    /// messageFormatter(350) and then two item lines.
    /// </summary>
    public string CreateUpdateContentMessage(Func<long, string> messageFormatter, Func<ContentInfo, string> itemFormatter, IEnumerable<ContentInfo> contents)
    {
        StringBuilder stringBuilder = new StringBuilder();

        if (contents.Any())
        {
            long size = contents.Sum(ci => ci.Size);

            stringBuilder.Append(messageFormatter.Invoke(size));

            foreach (ContentInfo content in contents)
            {
                stringBuilder.AppendLine().Append(itemFormatter.Invoke(content));
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Immutable description of one candidate file: its kind, the identifier used by the local file
    /// services, the local file name and the path requested from the cloud service.
    /// </summary>
    private sealed class UpdateItem
    {
        public UpdateItemType Type { get; }
        public string Identifier { get; }
        public string FileName { get; }
        public string RemoteFilePath { get; }
        
        public UpdateItem(UpdateItemType type, string identifier, string fileName, string remoteFilePath)
        {
            Type = type;
            Identifier = identifier;
            FileName = fileName;
            RemoteFilePath = remoteFilePath;
        }
    }

    private enum UpdateItemType
    {
        Application,
        Scene
    }
}
