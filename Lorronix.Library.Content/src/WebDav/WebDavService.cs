/*
 * Wraps a WebDAV client to download, upload, list and inspect remote files and their properties,
 * and turns each server response into a FluentResults result. Each public operation creates its
 * own client from the factory and sends its request. Download sends a PROPFIND for metadata and
 * then a GET. The response then goes to a GetResult helper, which either builds a failure carrying
 * the WebDAV status code and description or runs a success callback. Properties travel as
 * WebDavProperty namespace/name pairs and are sent as XML names in Clark notation
 * ("{namespace}name"). Listings strip the server prefix with a generated regex, so keys become
 * paths relative to the per-user files root.
 */
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FluentResults;
using Microsoft.Extensions.Logging;
using ProgressStream;
using Lorronix.Library.Core.Progress;
using Lorronix.Library.Core.Utilities;
using WebDav;

namespace Lorronix.Library.Content.WebDav;

internal sealed partial class WebDavService : IWebDavService
{
    private const string FilesRegexPattern = @".*/remote\.php/dav/files/.*?/";

    /// <summary>
    ///     _environmentProvider.
    /// </summary>
    private readonly IEnvironmentProvider _environmentProvider;

    /// <summary>
    ///     _fileSystem.
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    ///     _logger.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// _progressFactory.
    /// </summary>
    private readonly IProgressFactory _progressFactory;

    /// <summary>
    ///     _webDavClientFactory.
    /// </summary>
    private readonly IWebDavClientFactory _webDavClientFactory;

    /// <summary>
    ///     Initializes a new instance of the <see cref="WebDavService" /> class.
    /// </summary>
    /// <param name="environmentProvider">The environment provider.</param>
    /// <param name="fileSystem">The file system.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="progressFactory">The progress factory.</param>
    /// <param name="webDavClientFactory">The WebDav client factory.</param>
    public WebDavService(IEnvironmentProvider environmentProvider, IFileSystem fileSystem, ILogger<WebDavService> logger, IProgressFactory progressFactory, IWebDavClientFactory webDavClientFactory)
    {
        _environmentProvider = environmentProvider;
        _fileSystem = fileSystem;
        _logger = logger;
        _progressFactory = progressFactory;
        _webDavClientFactory = webDavClientFactory;
    }

    /// <summary>
    /// Source-generated regex with a 1000 ms match timeout; a match that runs longer throws
    /// RegexMatchTimeoutException instead of returning.
    /// </summary>
    [GeneratedRegex(FilesRegexPattern, RegexOptions.None, 1000)]
    private static partial Regex FilesRegex { get; }

    /// <summary>
    ///     Downloads this instance.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="localFilePath">The local file path.</param>
    /// <param name="progress">The progress.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The ETag of the file.</returns>
    public async Task<Result<string>> Download(string filePath, string localFilePath, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        // Empty property list: the code below then requires "getcontentlength" and "getetag" among
        // the returned properties, matched by local name, case-insensitively.
        var readMetadataResult = await ReadMetadata(filePath, [], cancellationToken);

        if (readMetadataResult.IsFailed)
        {
            return Result.Fail(readMetadataResult.Errors);
        }

        // First throws InvalidOperationException when no getcontentlength property came back, and
        // long.Parse throws on a non-integer value; parsing uses the invariant culture so server
        // digits aren't read with local number rules.
        var contentLength = long.Parse(readMetadataResult.Value.First(p => string.Equals(p.Key.Name, "getcontentlength", StringComparison.OrdinalIgnoreCase)).Value, NumberStyles.Integer, CultureInfo.InvariantCulture);

        var webDavStreamParameters = new GetFileParameters
        {
            CancellationToken = cancellationToken
        };

        _logger.LogDebug("Retrieving file response headers: {FilePath}", filePath);

        // Both the client and the raw response are disposed only when the method returns, which is
        // after GetResult has awaited the full copy, so the response stream stays readable during
        // InternalDownload.
        using var webDavClient = _webDavClientFactory.Create();
        using var response = await webDavClient.GetRawFile(filePath, webDavStreamParameters);

        if (response.IsSuccessful)
        {
            _logger.LogDebug("File response headers retrieved: {FilePath}", filePath);
        }
        else
        {
            _logger.LogError("Error retrieving file response headers: {Response}", response);
        }

        // On a failed GET the callback never runs and the failure carries the status code; on
        // success the returned ETag is the one read by the PROPFIND above, not one taken from the
        // GET response.
        return await GetResult<string, WebDavStreamResponse>(response, async streamResponse =>
        {
            var result = await InternalDownload(filePath, localFilePath, progress, contentLength, streamResponse, cancellationToken);

            if (result.IsSuccess)
            {
                return Result.Ok(readMetadataResult.Value.First(p => string.Equals(p.Key.Name, "getetag", StringComparison.OrdinalIgnoreCase)).Value);
            }

            return Result.Fail<string>(result.Errors);
        });
    }

    /// <summary>
    /// Uploads the specified file path.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="stream">The stream.</param>
    /// <param name="progress">The progress.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public async Task<ResultBase> Upload(string filePath, Stream stream, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        var putFileParameters = new PutFileParameters
        {
            CancellationToken = cancellationToken
        };

        using var webDavClient = _webDavClientFactory.Create();
        // Running byte total shared with the progress callback below; each value the progress
        // stream reports is added to it.
        var bytesReadOverall = 0;

        // Stream.Length is read up front, so the stream has to support Length (seekable streams
        // do; others throw NotSupportedException).
        var totalBytes = stream.Length;

        var progressInstance = _progressFactory.Create<int>(value =>
        {
            bytesReadOverall += value;
            // Percentage from the running total, e.g. 250 bytes of a 1000-byte stream reports 25.
            var result = (float)bytesReadOverall / totalBytes * 100;
            progress?.Report(result);
        });

        // Wrapping the caller's stream makes every read by the client feed progressInstance; the
        // caller keeps ownership of the stream.
        var response = await webDavClient.PutFile(filePath, new ProgressStream.ProgressStream(stream, progressInstance), putFileParameters);

        if (response.IsSuccessful)
        {
            _logger.LogDebug("File uploaded: {FilePath}", filePath);
        }
        else
        {
            _logger.LogError("Error uploading file: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        }

        return GetResult(response);
    }

    /// <summary>
    /// Copies an already successful GET body into a local file while reporting percentages, and
    /// converts any non-cancellation exception into a failed result.
    /// </summary>
    private async Task<ResultBase> InternalDownload(string filePath, string localFilePath, IProgress<float>? progress, long contentLength, WebDavStreamResponse response, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Downloading file: [FilePath = {FilePath}] [LocalFilePath = {LocalFilePath}]", filePath, localFilePath);

        Stream? outputFileStream = null;
        ResultBase result;

        try
        {
            // File.Create overwrites an existing file at localFilePath.
            outputFileStream = _fileSystem.File.Create(localFilePath);

            var progressInstance = _progressFactory.Create<(long BytesRead, long TotalBytes)>(value =>
            {
                // The copy's own total wins when positive; otherwise the PROPFIND content length
                // is used, e.g. 512 bytes read of a 2048-byte file reports 25.
                var totalBytes = value.TotalBytes > 0 ? value.TotalBytes : contentLength;
                var progressValue = (float)value.BytesRead / totalBytes * 100;
                progress?.Report(progressValue);
            });

            // The copy uses a 4096-byte buffer and pushes (BytesRead, TotalBytes) pairs into
            // progressInstance.
            await response.Stream.CopyToAsync(outputFileStream, 4096, progressInstance, cancellationToken);
            // A final 100 is reported after the copy completes, whatever the last intermediate
            // value was.
            progress?.Report(100);

            _logger.LogDebug("File downloaded: [FilePath = {FilePath}] [LocalFilePath = {LocalFilePath}]", filePath, localFilePath);
            result = Result.Ok();
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            _logger.LogError(exception, "Error downloading: {FilePath}", filePath);
            result = Result.Fail(new Error("Error downloading: " + filePath).CausedBy(exception));
        }

        finally
        {
            // Null only when File.Create itself threw, in which case there is nothing to close.
            if (outputFileStream is not null)
            {
                await outputFileStream.DisposeAsync();
            }
        }

        return result;
    }

    public async Task<Result<string>> ReadRemoteETag(string filePath, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Reading remote ETag: {FilePath}", filePath);

        using var webDavClient = _webDavClientFactory.Create();

        // Plain PROPFIND without a Depth header or named properties; the ETag is taken from the
        // first resource in the response.
        var response = await webDavClient.Propfind(filePath, new PropfindParameters
        {
            CancellationToken = cancellationToken
        });

        if (!response.IsSuccessful)
        {
            _logger.LogError("Error reading remote ETag: {Response}", response);
        }

        return GetResult<string, PropfindResponse>(response, response =>
        {
            // First throws InvalidOperationException if the response lists no resources.
            var first = response.Resources.First();
            _logger.LogDebug("Remote ETag read: [ETag = {ETag}] [FilePath = {FilePath}]", first.ETag, filePath);
            return Result.Ok(first.ETag);
        });
    }

    public async Task<Result<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>>> ReadFiles(string path, IEnumerable<WebDavProperty> propertyNames, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Searching for files: [Path = {Path}] [PropertyNames = {PropertyNames}]", path, propertyNames);

        using var webDavClient = _webDavClientFactory.Create();

        // "Depth: infinity" asks the server for the whole subtree below path, and only the
        // requested properties are named in the body.
        var response = await webDavClient.Propfind(path, new PropfindParameters
        {
            Headers = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["Depth"] = "infinity"
            },
            RequestType = PropfindRequestType.NamedProperties,
            CustomProperties = propertyNames.Select(p => XName.Get("{" + p.Namespace + "}" + p.Name)).ToArray(),
            CancellationToken = cancellationToken
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Files retrieved: [Path = {Path}] [Response = {Response}]", path, response);
        }
        else
        {
            _logger.LogError("Error retrieving files: {Response}", response);
        }

        return GetResult<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>, PropfindResponse>(response, GetReadFilesResult);
    }

    /// <summary>
    /// Turns a recursive PROPFIND into a map from relative path to that file's properties, skipping
    /// collections and the user root itself.
    /// </summary>
    private Result<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>> GetReadFilesResult(PropfindResponse response)
    {
        Dictionary<string, IReadOnlyDictionary<WebDavProperty, string>> files = new(StringComparer.Ordinal);

        // Keys are URIs with the server prefix stripped; ToDictionary throws ArgumentException if
        // two resources strip to the same path.
        var resources = response
            .Resources
            .Where(r => !r.IsCollection && !string.IsNullOrEmpty(FilesRegex.Replace(r.Uri, string.Empty)))
            .ToDictionary(r => FilesRegex.Replace(r.Uri, string.Empty), r => r, StringComparer.Ordinal);

        _logger.LogDebug("Files found:\n\n{Files}", string.Join(_environmentProvider.NewLine, resources.Select(r => r.Key.PathDecode()).ToArray()));

        // The grouping keeps the first entry per key, the key is stripped once more and passed
        // through PathDecode, and each resource's properties become a dictionary keyed by
        // (namespace, local name).
        foreach (var fileProperties in resources
                                        .GroupBy(r => r.Key, StringComparer.Ordinal)
                                        .Select(x => x.First())
                                        .ToDictionary(r => FilesRegex.Replace(r.Key, string.Empty).PathDecode(),
                                                r => (IReadOnlyDictionary<WebDavProperty, string>)r.Value.Properties.ToDictionary(p => new WebDavProperty(p.Name.Namespace.NamespaceName, p.Name.LocalName), p => p.Value),
                                                StringComparer.Ordinal)
                                        .Where(kvp => !files.ContainsKey(kvp.Key)))
        {
            files.Add(fileProperties.Key, fileProperties.Value);
        }

        return Result.Ok((IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>)files);
    }

    public async Task<Result<IReadOnlyDictionary<WebDavProperty, string>>> ReadMetadata(string filePath, IEnumerable<WebDavProperty> propertyNames, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Retrieving metadata: {FilePath}", filePath);

        using var webDavClient = _webDavClientFactory.Create();

        // No Depth header is set; the properties of the first resource in the response are
        // returned, and First throws if there is none.
        var response = await webDavClient.Propfind(filePath, new PropfindParameters
        {
            RequestType = PropfindRequestType.NamedProperties,
            CustomProperties = propertyNames.Select(p => XName.Get("{" + p.Namespace + "}" + p.Name)).ToArray(),
            CancellationToken = cancellationToken
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Metadata retrieved");
        }
        else
        {
            _logger.LogError("Error reading metadata: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        }

        // A resource returning the same property name twice makes ToDictionary throw
        // ArgumentException.
        return GetResult<IReadOnlyDictionary<WebDavProperty, string>, PropfindResponse>(response, response => Result.Ok((IReadOnlyDictionary<WebDavProperty, string>)response.Resources.First()
            .Properties
            .ToDictionary(p => new WebDavProperty(p.Name.Namespace.NamespaceName, p.Name.LocalName), p => p.Value)));
    }

    public async Task<ResultBase> WriteMetadata(string filePath, IReadOnlyDictionary<WebDavProperty, string> properties, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Writing metadata to: {FilePath}", filePath);

        using var webDavClient = _webDavClientFactory.Create();

        // PROPPATCH set: each pair becomes an XML name in Clark notation mapped to its string
        // value.
        var response = await webDavClient.Proppatch(filePath, new ProppatchParameters
        {
            PropertiesToSet = properties.ToDictionary(p => XName.Get("{" + p.Key.Namespace + "}" + p.Key.Name), p => p.Value),
            CancellationToken = cancellationToken
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Metadata written: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        }
        else
        {
            _logger.LogError("Error writing metadata: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        }

        return GetResult(response);
    }

    public async Task<ResultBase> DeleteMetadata(string filePath, IEnumerable<WebDavProperty> properties, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Deleting metadata: {FilePath}", filePath);

        using var webDavClient = _webDavClientFactory.Create();

        // PROPPATCH remove: only names are sent; the values of the removed properties are not
        // needed.
        var response = await webDavClient.Proppatch(filePath, new ProppatchParameters
        {
            PropertiesToRemove = properties.Select(p => XName.Get("{" + p.Namespace + "}" + p.Name)).ToArray(),
            CancellationToken = cancellationToken
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Metadata deleted: {FilePath}", filePath);
        }
        else
        {
            _logger.LogError("Error deleting metadata: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        }

        return GetResult(response);
    }

    /// <summary>
    /// Success means the PROPFIND succeeded; a missing resource and any other error both come back
    /// as a failed result holding the status code, and nothing is logged here.
    /// </summary>
    public async Task<ResultBase> ResourceExists(string path, CancellationToken cancellationToken)
    {
        using var webDavClient = _webDavClientFactory.Create();

        var propfindParams = new PropfindParameters
        {
            CancellationToken = cancellationToken
        };

        var propfindResponse = await webDavClient.Propfind(path, propfindParams);
        return GetResult(propfindResponse);
    }

    public async Task<Result<long>> GetFileSize(string filePath, CancellationToken cancellationToken)
    {
        long fileSize = 0;

        _logger.LogDebug("Retrieving file size: {FilePath}", filePath);

        using var webDavClient = _webDavClientFactory.Create();

        var propFindParams = new PropfindParameters
        {
            CancellationToken = cancellationToken
        };

        var propfindResponse = await webDavClient.Propfind(filePath, propFindParams);

        if (!propfindResponse.IsSuccessful)
        {
            _logger.LogError("Error retrieving file size: {Response}", propfindResponse);
        }

        return GetResult<long, PropfindResponse>(propfindResponse, response =>
        {
            var first = response.Resources.First();

            // A successful PROPFIND can still fail here when the first resource carries no content
            // length.
            if (first.ContentLength.HasValue)
            {
                fileSize = first.ContentLength.Value;
                _logger.LogDebug("File size retrieved: [FilePath = {FilePath}] [FileSize = {FileSize}]", filePath, fileSize);
                return Result.Ok(fileSize);
            }

            _logger.LogError("Error retrieving file size: {Response}", response);
            return Result.Fail<long>("Error retrieving file size");
        });
    }

    public async Task<ResultBase> CreateFolder(string path, CancellationToken cancellationToken)
    {
        using var webDavClient = _webDavClientFactory.Create();

        var parameters = new MkColParameters
        {
            CancellationToken = cancellationToken
        };

        // MKCOL creates one collection; under RFC 4918 a missing parent makes the server answer
        // 409 Conflict, which becomes a failed result.
        var response = await webDavClient.Mkcol(path, parameters);

        if (!response.IsSuccessful)
        {
            _logger.LogError("Error creating folder: [Path = {Path}] [Response = {Response}]", path, response);
        }

        return GetResult(response);
    }

    public async Task<ResultBase> Delete(string path, CancellationToken cancellationToken)
    {
        using var webDavClient = _webDavClientFactory.Create();

        var deleteParameters = new DeleteParameters
        {
            CancellationToken = cancellationToken
        };

        // The failure path keeps the server status code in the error metadata, so callers can tell
        // a missing resource from other errors.
        var response = await webDavClient.Delete(path, deleteParameters);

        if (!response.IsSuccessful)
        {
            _logger.LogError("Error deleting resource: [Path = {Path}] [Response = {Response}]", path, response);
        }

        return GetResult(response);
    }

    /// <summary>
    ///     Gets the result.
    /// </summary>
    /// <typeparam name="T">WebDavResponse.</typeparam>
    /// <param name="webDavResponse">The web dav response.</param>
    /// <returns>Result.</returns>
    private static Result GetResult<T>(T webDavResponse)
        where T : WebDavResponse
    {
        // Only IsSuccessful decides the outcome; the failed result's message is the response
        // description, with the status code and description also attached as metadata under
        // "webDavStatusCode" and "webDavDescription".
        if (!webDavResponse.IsSuccessful)
        {
            return Result.Fail(new Error(webDavResponse.Description)
                .WithMetadata("webDavStatusCode", webDavResponse.StatusCode)
                .WithMetadata("webDavDescription", webDavResponse.Description)
            );
        }

        return Result.Ok();
    }

    private static async Task<Result<TValue>> GetResult<TValue, TWebDavResponse>(TWebDavResponse webDavResponse, Func<TWebDavResponse, Task<Result<TValue>>> successCallback)
        where TWebDavResponse : WebDavResponse
    {
        // The callback is awaited only for a successful response, so callers can read response
        // members inside it without checking status first.
        return webDavResponse.IsSuccessful ? await successCallback(webDavResponse) : GetFailResult<TValue, TWebDavResponse>(webDavResponse);
    }

    private static Result<TValue> GetResult<TValue, TWebDavResponse>(TWebDavResponse webDavResponse, Func<TWebDavResponse, Result<TValue>> successCallback)
        where TWebDavResponse : WebDavResponse
    {
        // Synchronous twin of the helper above, used by the PROPFIND-based reads whose success
        // path needs no awaiting.
        return webDavResponse.IsSuccessful ? successCallback(webDavResponse) : GetFailResult<TValue, TWebDavResponse>(webDavResponse);
    }

    private static Result<TValue> GetFailResult<TValue, TWebDavResponse>(TWebDavResponse webDavResponse)
        where TWebDavResponse : WebDavResponse
    {
        // Same error shape as the non-generic GetResult, typed so it can be returned as a
        // Result<TValue>.
        return Result.Fail<TValue>(new Error(webDavResponse.Description)
            .WithMetadata("webDavStatusCode", webDavResponse.StatusCode)
            .WithMetadata("webDavDescription", webDavResponse.Description)
        );
    }
}
