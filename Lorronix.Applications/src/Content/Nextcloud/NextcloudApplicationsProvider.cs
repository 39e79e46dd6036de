/*
 * Reads the remote file listing with a fixed set of WebDAV properties and splits it by file
 * extension. GetAllFiles returns each path mapped to its property values. The filter methods keep
 * either archives or scene files from that map. GetMetadataValue reads single properties, and the
 * typed accessors in the provider extensions build on it.
 */
using System.Collections.Generic;
using FluentResults;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Applications.Content.Nextcloud;

internal sealed class NextcloudApplicationsProvider : INextcloudApplicationsProvider
{
    private readonly IWebDavService _webDavService;

    public NextcloudApplicationsProvider(IWebDavService webDavService)
    {
        _webDavService = webDavService;
    }

    /// <summary>
    /// The property set requested with every listing. The metadata getters read their values from
    /// among these.
    /// </summary>
    private static readonly IEnumerable<WebDavProperty> s_propertyNames =
    [
        Constants.Metadata.CreationDateProperty,
        Constants.Metadata.FileIdProperty,
        Constants.Metadata.GetETagProperty,
        Constants.Metadata.GetLastModifiedProperty,
        Constants.Metadata.GetContentLengthProperty,
        Constants.Metadata.IdentifierProperty,
        Constants.Metadata.NameProperty,
        Constants.Metadata.ApplicationVersionProperty,
        Constants.Metadata.EngineProperty,
        Constants.Metadata.EngineVersionProperty,
        Constants.Metadata.LorronixVersionProperty
    ];

    public async Task<Result<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>>> GetAllFiles(CancellationToken cancellationToken)
    {
        return await _webDavService.ReadFiles(String.Empty, s_propertyNames, cancellationToken);
    }

    /// <summary>
    /// The suffix check is ordinal and case-sensitive, so "App.ZIP" is not kept. The result is a
    /// new dictionary with ordinal keys.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> GetApplicationFiles(IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> allFiles)
    {
        return allFiles
            .Where(f => f.Key.EndsWith(".zip", StringComparison.Ordinal))
            .ToDictionary(f => f.Key, f => f.Value, StringComparer.Ordinal);
    }

    public IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> GetSceneFiles(IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> allFiles)
    {
        return allFiles
            .Where(f => f.Key.EndsWith(".lorronix", StringComparison.Ordinal))
            .ToDictionary(f => f.Key, f => f.Value, StringComparer.Ordinal);
    }

    /// <summary>
    /// A missing property yields null instead of throwing. This lets the typed accessors treat
    /// absent and unparseable values alike.
    /// </summary>
    public string? GetMetadataValue(IReadOnlyDictionary<WebDavProperty, string> fileMetadata, WebDavProperty webDavProperty)
    {
        string? value;
        if (!fileMetadata.TryGetValue(webDavProperty, out value))
        {
            return null;
        }

        return value;
    }
}
