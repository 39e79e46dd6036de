/*
 * GetAllFiles returns, inside a result, a map from each file's key to that file's WebDAV property
 * values. GetApplicationFiles and GetSceneFiles each take that map and return a filtered map of
 * the same shape. GetMetadataValue reads a single property from one file's values.
 */
using FluentResults;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Applications.Content.Nextcloud;

public interface INextcloudApplicationsProvider
{
    Task<Result<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>>> GetAllFiles(CancellationToken cancellationToken);

    IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> GetApplicationFiles(IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> allFiles);

    IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> GetSceneFiles(IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> allFiles);

    string GetMetadataValue(IReadOnlyDictionary<WebDavProperty, string> fileMetadata, WebDavProperty webDavProperty);
}
