using System.IO.Abstractions;
using Microsoft.Extensions.Options;
using Lorronix.Library.File.Files;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Library.File.UserSettings;

/// <summary>
/// The user settings file lies in the application data folder, where the configuration setup
/// reads the user's settings files.
/// </summary>
internal sealed class UserSettingsResolverService(IFileSystem fileSystem, IOptions<FileOptions> fileOptionsAccessor)
    : IUserSettingsResolverService
{
    public string ResolveUserSettingsFilePath() =>
        fileSystem.Path.Combine(fileOptionsAccessor.Value.ApplicationDataPath, Constants.UserSettingsFileName);
}
