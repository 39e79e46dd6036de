/*
 * Extension methods list the "Applications" folder of a cloud content service, or read chosen
 * WebDAV properties of its files, and turn each Base64 file name back into UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Library.Content;

public static class ICloudContentServiceExtensions
{
    /// <summary>
    /// Select is deferred, so a name that is not valid Base64 throws FormatException only when the
    /// caller enumerates the result, not at the await.
    /// </summary>
    public static async Task<IEnumerable<string>> GetApplicationFiles(this ICloudContentService cloudContentService,
        CancellationToken cancellationToken) =>
        (await cloudContentService.GetFilesAsync("Applications", cancellationToken))
            .Select(filePath => Encoding.UTF8.GetString(Convert.FromBase64String(filePath)));

    /// <summary>
    /// ToDictionary runs at once, so bad Base64 throws here, and two keys that decode to the same
    /// text throw ArgumentException; property values pass through unchanged.
    /// </summary>
    public static async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>>
        GetApplicationFilesMetadata(this ICloudContentService cloudContentService,
            IEnumerable<WebDavProperty> properties, CancellationToken cancellationToken) =>
        (await cloudContentService
            .GetFilesMetadataAsync("Applications", properties, cancellationToken))
        .ToDictionary(keyValuePair => Encoding.UTF8.GetString(Convert.FromBase64String(keyValuePair.Key)),
            keyValuePair => keyValuePair.Value);
}
