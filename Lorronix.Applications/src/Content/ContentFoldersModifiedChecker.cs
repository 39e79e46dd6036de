/*
 * Reports whether the "Content" → "Folder" array now in appsettings.json, under the host content
 * root, differs from the folder list held in CloudContentOptions. The file is read afresh on every
 * call through IFileSystem. Any read or parse failure is logged and reported as not modified.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.IO.Abstractions;
using System.Text.Json;
using Lorronix.Library.Content;

namespace Lorronix.Applications.Content;

internal sealed class ContentFoldersModifiedChecker : IContentFoldersModifiedChecker
{
    private readonly IFileSystem _fileSystem;
    private readonly IHostEnvironment _hostEnvironment;
    private readonly ILogger<ContentFoldersModifiedChecker> _logger;
    private readonly CloudContentOptions _cloudContentOptions;

    public ContentFoldersModifiedChecker(
        IFileSystem fileSystem,
        IHostEnvironment hostEnvironment,
        ILogger<ContentFoldersModifiedChecker> logger,
        IOptions<CloudContentOptions> cloudContentOptionsAccessor)
    {
        _fileSystem = fileSystem;
        _hostEnvironment = hostEnvironment;
        _logger = logger;
        // The options value is taken once, so it is the baseline that the freshly read file is
        // compared against.
        _cloudContentOptions = cloudContentOptionsAccessor.Value;
    }

    public bool IsModified()
    {
        try
        {
            string filePath = _fileSystem.Path.Combine(_hostEnvironment.ContentRootPath, "appsettings.json");
            string text = _fileSystem.File.ReadAllText(filePath);

            JsonElement jsonElement = JsonDocument.Parse(text).RootElement;
            jsonElement = jsonElement.GetProperty("Content");
            jsonElement = jsonElement.GetProperty("Folder");

            string[] appsettingsFolder = jsonElement
                .EnumerateArray()
                .Select(p => p.GetString())
                .ToArray();

            // The comparison is ordinal and order-sensitive, so ["a","b"] against ["b","a"], or a
            // difference only in letter case, counts as modified.
            return !_cloudContentOptions.Folder.SequenceEqual(appsettingsFolder, StringComparer.Ordinal);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when checking the configuration of modified folders");
            // A missing file, a missing property or a non-array value ends here, so an error never
            // reports a change.
            return false;
        }
    }
}
