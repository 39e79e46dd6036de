using System.Collections.Generic;
using System;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Applications.Sessions.Data;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Applications.Sessions.Cloud;

/// <summary>
/// Provides an abstraction for downloading session files from Lorronix Cloud.
/// </summary>
public interface ICloudContentDownloaderService
{
    /// <summary>
    /// Determines whether remote files associated with the current Lorronix session have updates and then downloads those files.
    /// </summary>
    /// <param name="sessionFileProgress">An object for reporting file progress updates.</param>
    /// <param name="cancellationToken">A token for cancelling this task.</param>
    /// <returns>An awaitable task suitable for managing the asynchronous call.</returns>
    Task<bool> Update(IProgress<SessionFileProgress> sessionFileProgress, CancellationToken cancellationToken);

    /// <summary>
    /// Determines whether remote files associated with the current Lorronix session have updates and then returns a collection of <see cref="ContentInfo"/> objects that contain more information regarding those files. 
    /// </summary>
    /// <param name="cancellationToken">A token for cancelling this task.</param>
    /// <returns>An awaitable task suitable for managing the asynchronous call.</returns>
    Task<IEnumerable<ContentInfo>> GetUpdateContentInfo(CancellationToken cancellationToken);

    /// <summary>
    /// Determines whether this instance has an amount of free space to download data with a given size.
    /// </summary>
    /// <param name="size">The size of data to be downloaded, in bytes.</param>
    /// <returns><see langword="true"/> if this instance has enough free space to download data with the given size; <see langword="false"/> otherwise.</returns>
    bool HasFreeSpaceToDownload(long size);

    /// <summary>
    /// Returns a string message about updating session content constructed using a specified collection of <see cref="ContentInfo"/> objects, a message formatter that encloses the size of that collection of <see cref="ContentInfo"/> objects, another message formatter that encloses an individual contenet info object.
    /// </summary>
    /// <param name="messageFormatter">A formatter that returns a message about the total number of bytes downloaded.</param>
    /// <param name="itemFormatter">A formatter that returns a message about an individual content message info object.</param>
    /// <param name="contents">The content message info objects that are to be formatted into a message.</param>
    /// <returns>A string containing a message about updating session content.</returns>
    string CreateUpdateContentMessage(Func<long, string> messageFormatter, Func<ContentInfo, string> itemFormatter, IEnumerable<ContentInfo> contents);
}
