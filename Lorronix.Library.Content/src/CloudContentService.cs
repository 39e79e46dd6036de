/*
 * Signs in to a Nextcloud WebDAV store with a login name and app password kept as Keycloak user
 * attributes, then downloads files, reads and writes WebDAV properties, and keeps each file's ETag
 * in a local ".etag" sidecar file. IsAuthorized or Authorize must run first: TryAuthorize writes
 * the base address and credentials into the NextcloudContext and creates the WebDAV client that
 * all storage calls use. Lookups search each configured folder twice, first in a subfolder named
 * after the short app version and then in the folder itself. ReadFiles lists the whole user tree
 * in one request and filters it to those candidates and to the current version folder.
 */
using System.Globalization;
using System.IO.Abstractions;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Content.WebDav;
using Lorronix.Library.Core.Progress;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Identity.Keycloak;
using WebDav;
using static Lorronix.Library.Core.Utilities.UrlTools;
using IFileSystem = System.IO.Abstractions.IFileSystem;
using WebDavProperty = Lorronix.Library.Content.WebDav.WebDavProperty;

namespace Lorronix.Library.Content;

internal partial class CloudContentService : ICloudContentService
{
    /// <summary>
    /// Strips everything up to and including the user segment after "/remote.php/dav/files/"; the
    /// lazy ".*?" stops at the first slash after the user name. For example,
    /// "/remote.php/dav/files/user1/Docs/a.pdf" becomes "Docs/a.pdf".
    /// </summary>
    private const string FilesRegexPattern = ".*/remote\\.php/dav/files/.*?/";
    /// <summary>
    /// Captures the last numeric folder segment, such as "3.2" in ".../3.2/". The group may also
    /// match an empty string, such as a segment "//"; such a segment, like a lone "3", does not
    /// parse as a Version, so its keys are dropped.
    /// </summary>
    private const string FolderVersionRegexPattern = ".*/(?<version>\\d*(?<subversion>\\.\\d*)*)/";
    /// <summary>
    /// Relative path that ApplyBaseUrlToCloudContext resolves against the configured Url, with the
    /// login name appended.
    /// </summary>
    private const string DavFolderBaseUrl = "remote.php/dav/files";
    private readonly IFileSystem _fileSystem;
    private readonly IKeycloakClient _keycloakClient;
    private readonly INextcloudClient _nextcloudClient;
    private readonly ILogger<CloudContentService> _logger;
    private readonly IProgressFactory _progressFactory;
    private readonly IVersionProvider _versionProvider;
    private readonly IWebDavClientFactory _webDavClientFactory;
    private readonly CloudContentOptions _cloudContentOptions;
    private readonly NextcloudContext _nextcloudContext;
    /// <summary>
    /// Stays null until TryAuthorize runs; each TryAuthorize call replaces it.
    /// </summary>
    private IWebDavClient? _storageClient;
    private bool _disposedValue;
    /// <summary>
    /// Every storage operation goes through this property, so calling one before IsAuthorized or
    /// Authorize throws InvalidOperationException.
    /// </summary>
    private IWebDavClient storageClient => _storageClient ?? throw new InvalidOperationException("Not authorized");

    public Uri BaseAddress => _cloudContentOptions.Url;

    public CloudContentService(
        IFileSystem fileSystem,
        IKeycloakClient keycloakClient,
        INextcloudClient nextcloudClient,
        ILogger<CloudContentService> logger,
        IOptions<CloudContentOptions> cloudContentOptionsAccessor,
        IOptions<NextcloudContext> nextcloudContextAccessor,
        IProgressFactory progressFactory,
        IVersionProvider versionProvider,
        IWebDavClientFactory webDavClientFactory)
    {
        _fileSystem = fileSystem;
        _keycloakClient = keycloakClient;
        _nextcloudClient = nextcloudClient;
        _logger = logger;
        _progressFactory = progressFactory;
        _versionProvider = versionProvider;
        _webDavClientFactory = webDavClientFactory;
        _cloudContentOptions = cloudContentOptionsAccessor.Value;
        // TryAuthorize changes this context object in place rather than replacing it.
        _nextcloudContext = nextcloudContextAccessor.Value;
    }

    public async Task<bool> IsAuthorized(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Start checking content authorization");

        (string? loginName, string? appPassword) = await LoadWebDavCredentials(cancellationToken);

        // A null or empty attribute ends the check without a network call. ClearCredentials writes
        // empty strings, so cleared credentials end up here and yield false.
        if (string.IsNullOrEmpty(loginName) || string.IsNullOrEmpty(appPassword))
        {
            return false;
        }

        return await TryAuthorize(loginName, appPassword, cancellationToken);
    }

    private async Task<bool> TryAuthorize(string loginName, string appPassword, CancellationToken cancellationToken)
    {
        // The context is updated before the client is created. _storageClient is assigned even
        // when the check below fails, so later storage calls will not throw "Not authorized" after
        // a failed check.
        ApplyBaseUrlToCloudContext(loginName);
        ApplyCredentialsToCloudContext(loginName, appPassword);

        _storageClient = _webDavClientFactory.Create();

        bool authorized = false;
        try
        {
            // Errors other than cancellation are logged and count as not authorized. Cancellation
            // propagates to the caller.
            authorized = (await _nextcloudClient.IsAuthorized(cancellationToken)).IsSuccess;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "Error connecting to host {BaseUriAbsoluteUri}", _cloudContentOptions.Url);
        }

        _logger.LogInformation("Content authorization for {LoginName} is {Authorized}", loginName, authorized);

        return authorized;
    }

    private void ApplyBaseUrlToCloudContext(string userName)
    {
        _nextcloudContext.BaseAddress = new Uri(_cloudContentOptions.Url, $"{DavFolderBaseUrl}/{userName}/");
        _logger.LogInformation("CloudContext BaseAddress updated: {ContentBaseAddress}", _nextcloudContext.BaseAddress);
    }

    private void ApplyCredentialsToCloudContext(string loginName, string appPassword)
    {
        _nextcloudContext.LoginName = loginName;
        _nextcloudContext.AppPassword = appPassword;
        _logger.LogInformation("CloudContext Credentials updated");
    }

    public async Task<CloudContentAuthorizationResult> Authorize(string username, string password, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Start content authorization");
        // Starts true, and each step is combined with &=, so both steps run. The result is Success
        // only if storing the attributes and the authorization check both succeed.
        bool success = true;

        try
        {
            try
            {
                // The password given here is stored and used as the WebDAV app password.
                success &= await StoreApplicationCredentialsInIdentityService(username, password, cancellationToken);
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is handled here, so the authorization check still
                // runs. Any other non-cancellation error goes to the outer catch, which skips
                // TryAuthorize.
                _logger.LogError(ex, "Attribute could not be written: {AttributeName}", "webdav_password");
                success = false;
            }

            success &= await TryAuthorize(username, password, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "Unhandled error");
            success = false;
        }

        return success ? CloudContentAuthorizationResult.Success : CloudContentAuthorizationResult.Failed;
    }

    private async Task<(string? loginName, string? appPassword)> LoadWebDavCredentials(CancellationToken cancellationToken)
    {
        // A failed read with no value becomes an empty dictionary, so both credentials come back
        // null.
        IDictionary<string, string?> attributes = (await _keycloakClient.ReadAttributes(
            attributeNames: new List<string>
            {
                "webdav_loginName",
                "webdav_password",
            },
            cancellationToken)).ValueOrDefault ?? new Dictionary<string, string?>();

        attributes.TryGetValue("webdav_loginName", out string? loginName);
        attributes.TryGetValue("webdav_password", out string? appPassword);
        return (loginName, appPassword);
    }

    private async Task<bool> StoreApplicationCredentialsInIdentityService(string loginName, string appPassword, CancellationToken cancellationToken)
    {
        // An empty password is never written and returns false, which makes Authorize fail.
        if (!string.IsNullOrEmpty(appPassword))
        {
            IDictionary<string, string?> attributes = new Dictionary<string, string?>(StringComparer.Ordinal)
            {
                { "webdav_loginName", loginName },
                { "webdav_password", appPassword },
            };

            return (await _keycloakClient.WriteAttributes(attributes, cancellationToken)).IsSuccess;
        }

        return false;
    }

    public async Task ClearCredentials(CancellationToken cancellationToken)
    {
        // The attributes are overwritten with empty strings rather than removed. The write result
        // is not checked.
        IDictionary<string, string?> attributes = new Dictionary<string, string?>(StringComparer.Ordinal)
        {
            { "webdav_loginName", string.Empty },
            { "webdav_password", string.Empty },
        };

        await _keycloakClient.WriteAttributes(attributes, cancellationToken);
    }

    public async Task<(bool Downloaded, string ETag)> Download(string filePath, string localFilePath, IProgress<float>? progress, CancellationToken cancellationToken)
    {
        bool success = false;

        // No property names are requested. If the lookup fails, ReadMetadata returns an empty
        // dictionary, and the First calls below then throw InvalidOperationException instead of
        // returning (false, "").
        IReadOnlyDictionary<WebDavProperty, string> metadata = await ReadMetadata(filePath, Array.Empty<WebDavProperty>(), cancellationToken);

        string etag = metadata.First(p => string.Equals(p.Key.Name, "getetag", StringComparison.OrdinalIgnoreCase)).Value;
        // Parsed with invariant culture. This length is the fallback denominator for progress when
        // the copy reports no length.
        long contentLength = long.Parse(metadata.First(p => string.Equals(p.Key.Name, "getcontentlength", StringComparison.OrdinalIgnoreCase)).Value, NumberStyles.Integer, CultureInfo.InvariantCulture);

        GetFileParameters parameters = new GetFileParameters
        {
            CancellationToken = cancellationToken,
        };

        _logger.LogDebug("Retrieving file response headers: {FilePath}", filePath);

        using WebDavStreamResponse response = await storageClient.GetRawFile(filePath, parameters);

        if (response.IsSuccessful)
        {
            _logger.LogDebug("File response headers retrieved: {FilePath}", filePath);

            success = await InternalDownload(filePath, localFilePath, progress, contentLength, response, cancellationToken);

            if (!success)
            {
                // An empty ETag marks a failed download, so the caller has no tag to store for a
                // partial or missing file.
                etag = string.Empty;
            }
        }
        else
        {
            etag = string.Empty;
            _logger.LogError("Error retrieving file response headers: {Response}", response);
        }

        return (success, etag);
    }

    private async Task<bool> InternalDownload(string filePath, string localFilePath, IProgress<float>? progress, long contentLength, WebDavStreamResponse response, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Downloading file: [FilePath = {FilePath}] [LocalFilePath = {LocalFilePath}]", filePath, localFilePath);
        bool result = false;

        Stream? outputFileStream = null;

        try
        {
            outputFileStream = _fileSystem.File.Create(localFilePath);
            IProgress<(long position, long length)> internalProgress = _progressFactory.Create<(long position, long length)>(value =>
            {
                // Worked example: position 2048, reported length 0 and contentLength 8192 give
                // 25%. The division is floating point, so a zero length yields NaN or infinity
                // rather than an exception.
                long length = value.length > 0 ? value.length : contentLength;
                float progressPercentage = (float)value.position / length * 100f;
                progress?.Report(progressPercentage);
            });
            // Uses a 4096-byte buffer; internalProgress receives position and length updates
            // during the copy.
            await response.Stream.CopyToAsync(outputFileStream, 4096, internalProgress, cancellationToken);

            // Sends a final 100 so listeners reach completion even if the last update was below
            // 100.
            progress?.Report(100);

            _logger.LogDebug("File downloaded: [FilePath = {FilePath}] [LocalFilePath = {LocalFilePath}]", filePath, localFilePath);
            result = true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "Error downloading: {FilePath}", filePath);
        }
        finally
        {
            // The stream is disposed in the finally block so the file handle is released on error
            // and on cancellation as well.
            if (outputFileStream != null)
            {
                await outputFileStream.DisposeAsync();
            }
        }

        return result;
    }

    public async Task<string> ReadRemoteETag(string filePath, CancellationToken cancellationToken)
    {
        string etag = string.Empty;

        _logger.LogDebug("Reading remote ETag: {FilePath}", filePath);

        PropfindResponse response = await storageClient.Propfind(filePath, new PropfindParameters
        {
            CancellationToken = cancellationToken,
        });

        if (response.IsSuccessful)
        {
            // Only the first returned resource is read.
            WebDavResource resource = response.Resources.First();

            if (!string.IsNullOrEmpty(resource.ETag))
            {
                etag = resource.ETag;
            }
            else
            {
                // A resource without an ETag is logged and returns an empty string, the same
                // result as a failed request.
                _logger.LogError("Error reading remote ETag: {Response}", response);
            }
        }
        else
        {
            _logger.LogError("Error reading remote ETag: {Response}", response);
        }

        _logger.LogDebug("Remote ETag read: [ETag: {ETag}] [FilePath: {FilePath}]", etag, filePath);
        return etag;
    }

    public async Task<string> ReadLocalETag(string filePath, CancellationToken cancellationToken)
    {
        string etag = string.Empty;

        _logger.LogDebug("Reading local ETag: {FilePath}", filePath);

        // The ETag is kept next to the file, in a sidecar file named after it.
        string etagFilePath = ResolveETagFilePath(filePath);

        try
        {
            if (_fileSystem.File.Exists(etagFilePath))
            {
                // A missing sidecar leaves the result empty, and so does a read error caught
                // below, so callers cannot tell these cases apart.
                etag = await _fileSystem.File.ReadAllTextAsync(etagFilePath, cancellationToken);
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "Error reading local ETag: {FilePath}", etagFilePath);
            etag = string.Empty;
        }

        _logger.LogDebug("Local ETag read: [FilePath: {FilePath}] [ETag: {ETag}]", etagFilePath, etag);
        return etag;
    }

    public async Task WriteLocalETag(string filePath, string etag, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Writing ETag: [FilePath = {FilePath}] [ETag = {ETag}]", filePath, etag);

        string etagFilePath = ResolveETagFilePath(filePath);

        // Overwrites any existing sidecar. Errors propagate here, unlike in ReadLocalETag.
        await _fileSystem.File.WriteAllTextAsync(etagFilePath, etag, cancellationToken);
        _logger.LogDebug("Local ETag written: [FilePath: {FilePath}] [ETag: {ETag}]", etagFilePath, etag);
    }

    public bool RemoveLocalEtag(string filePath)
    {
        try
        {
            _logger.LogDebug("Removing ETag: {FilePath}", filePath);

            string etagFilePath = ResolveETagFilePath(filePath);
            // With System.IO semantics, deleting a missing file does not throw, so true is also
            // returned when no sidecar existed.
            _fileSystem.File.Delete(etagFilePath);
            _logger.LogDebug("ETag removed: {FilePath}", filePath);

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error trying to remove ETag: {FilePath}", filePath);

            return false;
        }
    }

    /// <summary>
    /// Example: "Docs/a.pdf" maps to "Docs/a.pdf.etag".
    /// </summary>
    private static string ResolveETagFilePath(string filePath) => filePath + ".etag";

    public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>>> ReadFiles(string path, IEnumerable<WebDavProperty> propertyNames, CancellationToken cancellationToken)
    {
        // Ordinal keys, so paths differing only in case are distinct.
        Dictionary<string, IReadOnlyDictionary<WebDavProperty, string>> files = new(StringComparer.Ordinal);

        _logger.LogDebug("Searching for files: [Path = {Path}] [PropertyNames = {PropertyNames}]", path, propertyNames);

        // Queries the user root (the empty path is relative to the base address) with infinite
        // depth. The path argument is not sent; it is used only to filter the full listing
        // afterwards.
        PropfindResponse response = await storageClient.Propfind(string.Empty, new PropfindParameters
        {
            Headers = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                // Specifies to search all resources for the specified resourcePath.
                { "Depth", "infinity" },
            },
            RequestType = PropfindRequestType.NamedProperties,
            CustomProperties = propertyNames
                .Select(p => XName.Get("{" + p.Namespace + "}" + p.Name))
                .ToArray(),
            CancellationToken = cancellationToken,
        });

        _logger.LogDebug("Files retrieved: [Path = {Path}] [Response = {Response}]", path, response);

        if (response.IsSuccessful)
        {
            // Keys are decoded relative paths. Each property is keyed by its XML namespace and
            // local name, and only the first resource per key is kept.
            foreach (KeyValuePair<string, IReadOnlyDictionary<WebDavProperty, string>> file in FilterWebDavResources(path, response.Resources)
                         .GroupBy(r => r.Key, StringComparer.Ordinal)
                         .Select(x => x.First())
                         .ToDictionary(r => PathDecode(r.Key), r => (IReadOnlyDictionary<WebDavProperty, string>)r.Value.Properties.ToDictionary(p => new WebDavProperty(p.Name.Namespace.NamespaceName, p.Name.LocalName), p => p.Value), StringComparer.Ordinal))
            {
                if (!files.ContainsKey(file.Key))
                {
                    files.Add(file.Key, file.Value);
                }
            }
        }
        else
        {
            _logger.LogError("Error retrieving files: {Response}", response);
        }

        return files;
    }

    internal IReadOnlyDictionary<string, WebDavResource> FilterWebDavResources(string path, IEnumerable<WebDavResource> resources)
    {
        Dictionary<string, WebDavResource> resolvedResourcesMap = new(StringComparer.Ordinal);

        // Keeps non-collection resources whose relative URI is not empty, keyed by that
        // still-encoded relative path. For example,
        // "/remote.php/dav/files/user1/Docs/3.2/a%20b.pdf" becomes "Docs/3.2/a%20b.pdf".
        Dictionary<string, WebDavResource> filteredResources = resources
            .Where(r => !r.IsCollection && !string.IsNullOrEmpty(FilesRegex().Replace(r.Uri, string.Empty)))
            .ToDictionary(r => FilesRegex().Replace(r.Uri, string.Empty), r => r, StringComparer.Ordinal);

        _logger.LogDebug("Files found:\n\n{Files}", string.Join(Environment.NewLine, filteredResources.Select(r => PathDecode(r.Key)).ToArray()));
        // With folder "Docs", version "3.2" and path "Manuals", the candidates are
        // "Docs/3.2/Manuals" and "Docs/Manuals". An empty path gives "Docs/3.2" and "Docs".
        IEnumerable<string> pathCandidates = GetPathCandidates(path);
        _logger.LogDebug("Filtering files: [Path Candidates = {PathCandidates}]", string.Join(", ", pathCandidates));

        foreach (string pathCandidate in pathCandidates)
        {
            // The appended "/" makes the match a folder prefix, so "Docs/Manuals" does not pick up
            // "Docs/ManualsOld/x.pdf". The decoded key is compared because the candidates are
            // unencoded.
            KeyValuePair<string, WebDavResource>[] partitionedResources = filteredResources
                .Where(r => PathDecode(r.Key).StartsWith(pathCandidate + "/", StringComparison.Ordinal))
                .ToArray();

            // A file can match more than one candidate; with an empty path, "Docs/3.2/a.pdf"
            // matches both "Docs/3.2" and "Docs". Skipping keys already present avoids a
            // duplicate-key exception and keeps the first candidate's entry.
            resolvedResourcesMap = resolvedResourcesMap
                .Concat(partitionedResources.Where(x => !resolvedResourcesMap.ContainsKey(x.Key)))
                .ToDictionary(r => r.Key, r => r.Value, StringComparer.Ordinal);
        }

        // Paths with no numeric folder segment pass unchanged. Otherwise the last such segment
        // must equal the current short version. With version 3.2, "Docs/3.2/a.pdf" and
        // "Docs/a.pdf" are kept, while "Docs/3.1/a.pdf" is dropped.
        resolvedResourcesMap = resolvedResourcesMap
            .Where(r => !FolderVersionRegex().IsMatch(PathDecode(r.Key)) || (Version.TryParse(FolderVersionRegex().Match(PathDecode(r.Key)).Groups["version"].Value, out Version? folderVersion) && folderVersion == _versionProvider.GetShortVersion()))
            .ToDictionary(r => r.Key, r => r.Value, StringComparer.Ordinal);

        _logger.LogDebug("Files found (filtered):\n\n{Files}", string.Join(Environment.NewLine, resolvedResourcesMap.Select(r => PathDecode(r.Key)).ToArray()));

        return resolvedResourcesMap;
    }

    /// <summary>
    /// Sends one existence request per candidate, in order. The versioned folder is therefore
    /// preferred, and the first candidate found is returned unencoded.
    /// </summary>
    public async Task<string> GetActualFilePath(string filePath, CancellationToken cancellationToken)
    {
        foreach (string pathCandidate in GetPathCandidates(filePath))
        {
            if (await FileExists(PathEncode(pathCandidate), cancellationToken))
            {
                return pathCandidate;
            }
        }

        // If no candidate exists, the input path is returned unchanged.
        return filePath;
    }

    /// <summary>
    /// Prefixes filePath with each versioned and plain folder, keeping the order from
    /// ApplyVersionToFolder. An empty filePath yields the folders themselves.
    /// </summary>
    internal IEnumerable<string> GetPathCandidates(string filePath)
    {
        IEnumerable<string> paths = ApplyVersionToFolder();

        List<string> results = new();
        foreach (string path in paths)
        {
            string visitPath = !string.IsNullOrEmpty(filePath)
                ? path + "/" + filePath
                : path;

            results.Add(visitPath);
        }

        return results;
    }

    public async Task<IReadOnlyDictionary<WebDavProperty, string>> ReadMetadata(string filePath, IEnumerable<WebDavProperty> propertyNames, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Retrieving metadata: {FilePath}", filePath);

        // Property names use Clark notation, "{namespace}name", for the XName.
        PropfindResponse response = await storageClient.Propfind(filePath, new PropfindParameters
        {
            RequestType = PropfindRequestType.NamedProperties,
            CustomProperties = propertyNames
                .Select(p => XName.Get("{" + p.Namespace + "}" + p.Name))
                .ToArray(),
            CancellationToken = cancellationToken,
            Headers = new List<KeyValuePair<string, string>>
            {
                new("Depth", "infinity"),
            },
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Metadata retrieved");
            // Only the first resource in the response is used; with infinite depth, child
            // resources are ignored.
            return response.Resources.First().Properties.ToDictionary(p => new WebDavProperty(p.Name.Namespace.NamespaceName, p.Name.LocalName), p => p.Value);
        }

        _logger.LogError("Error reading metadata: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        // A failed request returns an empty dictionary rather than throwing, so callers must
        // handle missing keys.
        return new Dictionary<WebDavProperty, string>();
    }

    public async Task<bool> WriteMetadata(string filePath, IReadOnlyDictionary<WebDavProperty, string> properties, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Writing metadata to: {FilePath}", filePath);

        ProppatchResponse response = await storageClient.Proppatch(filePath, new ProppatchParameters
        {
            PropertiesToSet = properties.ToDictionary(p => XName.Get("{" + p.Key.Namespace + "}" + p.Key.Name), p => p.Value),
            CancellationToken = cancellationToken,
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Metadata written: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
            return true;
        }

        _logger.LogError("Error writing metadata: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        return false;
    }

    /// <summary>
    /// Failure is only logged; the caller gets no result to check.
    /// </summary>
    public async Task DeleteMetadata(string filePath, IEnumerable<WebDavProperty> properties, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Deleting metadata: {FilePath}", filePath);

        ProppatchResponse response = await storageClient.Proppatch(filePath, new ProppatchParameters
        {
            PropertiesToRemove = properties
                .Select(p => XName.Get("{" + p.Namespace + "}" + p.Name))
                .ToArray(),
            CancellationToken = cancellationToken,
        });

        if (response.IsSuccessful)
        {
            _logger.LogDebug("Metadata deleted: {FilePath}", filePath);
        }
        else
        {
            _logger.LogError("Error deleting metadata: [FilePath = {FilePath}] [Response = {Response}]", filePath, response);
        }
    }

    public async Task<bool> FileExists(string filePath, CancellationToken cancellationToken)
    {
        PropfindResponse response = await storageClient.Propfind(filePath, new PropfindParameters
        {
            CancellationToken = cancellationToken,
        });

        // Any unsuccessful response counts as missing, whether the file does not exist or the
        // request was refused.
        return response.IsSuccessful;
    }

    public async Task<long> GetFileSize(string filePath, CancellationToken cancellationToken)
    {
        long fileSize = 0;

        _logger.LogDebug("Retrieving file size: {FilePath}", filePath);

        PropfindResponse response = await storageClient.Propfind(filePath, new PropfindParameters
        {
            CancellationToken = cancellationToken,
        });

        if (response.IsSuccessful)
        {
            WebDavResource resource = response.Resources.First();

            if (resource.ContentLength.HasValue)
            {
                fileSize = resource.ContentLength.Value;
            }
            else
            {
                _logger.LogError("Error retrieving file size: {Response}", response);
            }
        }
        else
        {
            _logger.LogError("Error retrieving file size: {Response}", response);
        }

        _logger.LogDebug("File size retrieved: [FilePath = {FilePath}] [FileSize = {FileSize}]", filePath, fileSize);
        // Returns 0 when the request fails or the length is missing, which cannot be told apart
        // from an empty file.
        return fileSize;
    }

    /// <summary>
    /// Example: folders ["Docs", "Media"] with version "3.2" give ["Docs/3.2", "Docs", "Media/3.2",
    /// "Media"]. With no configured folders there are no candidates, so ReadFiles returns nothing
    /// and GetActualFilePath returns its input.
    /// </summary>
    internal IEnumerable<string> ApplyVersionToFolder()
    {
        string version = _versionProvider.GetShortVersionString();

        List<string> result = new();
        foreach (string folder in _cloudContentOptions.Folder)
        {
            result.Add(folder + "/" + version);
            result.Add(folder);
        }

        return result;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls a no-op.
        if (!_disposedValue)
        {
            if (disposing)
            {
                // Only the WebDAV client created by TryAuthorize is owned and disposed; the
                // injected services are not.
                _storageClient?.Dispose();
            }

            _disposedValue = true;
        }
    }

    /// <summary>
    /// Matching has a 1000-millisecond timeout and throws RegexMatchTimeoutException if it is
    /// exceeded.
    /// </summary>
    [GeneratedRegex(FilesRegexPattern, RegexOptions.None, 1000)]
    private static partial Regex FilesRegex();

    [GeneratedRegex(FolderVersionRegexPattern, RegexOptions.None, 1000)]
    private static partial Regex FolderVersionRegex();
}
