/*
 * Keeps settings as top-level sections of one JSON object file, reached through an IFileSystem at
 * a path resolved again on every load and write. Reads and all writes run under one semaphore, so
 * calls on this instance never interleave. Each write loads the whole file, lets a callback change
 * the root object, then rewrites the file indented. A missing or whitespace-only file counts as an
 * empty object.
 */
using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lorronix.Library.File.UserSettings;

/// <summary>
/// Keeps user settings as sections of one JSON file, which the application also loads as
/// configuration. Writing an object sets its properties in the section and keeps the section's
/// other keys, so several option types can share one section.
/// </summary>
internal sealed class UserSettingsService(IFileSystem fileSystem, IUserSettingsResolverService userSettingsResolverService)
    : IUserSettingsWriterService, IUserSettingReaderService
{
    private static readonly JsonSerializerOptions s_jsonSerializerOptions = new() { WriteIndented = true };
    /// <summary>
    /// One permit, so only one read or update on this instance touches the file at a time; it does
    /// not coordinate separate instances or processes.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public async Task<T?> Read<T>(string sectionName, CancellationToken cancellationToken)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            var root = await Load(cancellationToken);
            // A missing section gives default(T) rather than an exception.
            return root[sectionName] is { } section ? section.Deserialize<T>(s_jsonSerializerOptions) : default;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public Task Write<T>(string sectionName, T value, CancellationToken cancellationToken) =>
        Update(root =>
        {
            var node = JsonSerializer.SerializeToNode(value, s_jsonSerializerOptions);
            // Merges only when both the new value and the stored section are objects: section
            // {"A":1,"B":2} written with {"A":3} becomes {"A":3,"B":2}; any other case replaces
            // the section whole.
            if (node is JsonObject values && root[sectionName] is JsonObject section)
            {
                foreach (var (key, item) in values)
                {
                    // The node already belongs to the values object, and a JsonNode can have only
                    // one parent, so it is cloned before it is attached.
                    section[key] = item?.DeepClone();
                }
            }
            else
            {
                root[sectionName] = node;
            }
        }, cancellationToken);

    public Task Delete(string sectionName, CancellationToken cancellationToken) =>
        Update(root => root.Remove(sectionName), cancellationToken);

    public Task WriteUserSettings(string sectionName, IDictionary<string, object> settings, CancellationToken cancellationToken) =>
        Update(root =>
        {
            if (root[sectionName] is not JsonObject section)
            {
                // A missing section, or one that is not an object, is replaced by a new empty
                // object.
                root[sectionName] = section = [];
            }

            foreach (var (key, value) in settings)
            {
                section[key] = JsonSerializer.SerializeToNode(value, s_jsonSerializerOptions);
            }
        }, cancellationToken);

    public Task DeleteUserSettings(string sectionName, IEnumerable<string> keys, CancellationToken cancellationToken) =>
        Update(root =>
        {
            // With no such section nothing is removed, but Update still rewrites the file.
            if (root[sectionName] is JsonObject section)
            {
                foreach (var key in keys)
                {
                    section.Remove(key);
                }
            }
        }, cancellationToken);

    private async Task Update(Action<JsonObject> update, CancellationToken cancellationToken)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            var root = await Load(cancellationToken);
            update(root);
            var filePath = userSettingsResolverService.ResolveUserSettingsFilePath();
            // The folder may not exist yet on a first write.
            fileSystem.Directory.CreateDirectory(fileSystem.Path.GetDirectoryName(filePath)!);
            await fileSystem.File.WriteAllTextAsync(filePath, root.ToJsonString(s_jsonSerializerOptions), cancellationToken);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task<JsonObject> Load(CancellationToken cancellationToken)
    {
        var filePath = userSettingsResolverService.ResolveUserSettingsFilePath();
        if (!fileSystem.File.Exists(filePath))
        {
            return [];
        }

        var text = await fileSystem.File.ReadAllTextAsync(filePath, cancellationToken);
        // Content that is not a JSON object makes Parse or AsObject throw.
        return string.IsNullOrWhiteSpace(text) ? [] : JsonNode.Parse(text)!.AsObject();
    }
}
