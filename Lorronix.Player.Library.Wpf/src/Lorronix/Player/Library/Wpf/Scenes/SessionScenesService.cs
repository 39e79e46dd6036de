/*
 * Serves scene data for the session the player is in, reading the current session from the session
 * consumer service. The scene at the session's default index is flagged as the default and is also
 * returned as the lobby scene. Scene files are resolved to absolute, path-encoded URLs built from
 * the current HTTP request. When the messenger reports duplicated scene identifiers, the service
 * backs those scenes up and shows the user which ones were affected. It then deletes the session
 * for an owner or leaves it for anyone else. Each of the three queries logs an error and returns
 * an empty or null result when no session is active.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Services.Dialogs;
using System.IO.Abstractions;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Dialogs;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Library.Services.Scenes.Messages;
using Microsoft.Extensions.DependencyInjection;

namespace Lorronix.Player.Library.Wpf.Scenes;

/// <summary>
/// Represents a service used to control the scenes in a session.
/// </summary>
/// <param name="busyDialogService">The <see cref="IBusyDialogService"/>.</param>
/// <param name="dialogService">The <see cref="IDialogService"/>.</param>
/// <param name="httpContextAccessor">The <see cref="IHttpContextAccessor"/>.</param>
/// <param name="messenger">The <see cref="IMessenger"/>.</param>
/// <param name="fileSystem">The <see cref="IFileSystem"/>.</param>
/// <param name="scenesFileService">The <see cref="IScenesFileService"/>.</param>
/// <param name="sessionService">The <see cref="ISessionConsumerService"/>.</param>
/// <param name="stringLocalizer">The <see cref="IStringLocalizer"/>.</param>
internal sealed class SessionScenesService : BaseScenesService, IRecipient<DuplicatedScenesMessage>
{
    private readonly IBusyDialogService _busyDialogService;
    private readonly IDialogService _dialogService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<SessionScenesService> _logger;
    private readonly ISessionConsumerService _sessionService;
    private readonly IStringLocalizer _stringLocalizer;

    public SessionScenesService(IBusyDialogService busyDialogService, IDialogService dialogService,
        IHttpContextAccessor httpContextAccessor, IMessenger messenger, 
        IFileSystem fileSystem, ILogger<SessionScenesService> logger, IScenesFileService scenesFileService,
        ISessionConsumerService sessionService, IStringLocalizer stringLocalizer) 
        : base(fileSystem, scenesFileService)
    {
        _busyDialogService = busyDialogService;   
        _dialogService = dialogService;
        _httpContextAccessor = httpContextAccessor;
        // Kept here as well as in the base class because Receive uses its Path helper to reduce
        // scene metadata names to file names.
        _fileSystem = fileSystem;
        _logger = logger;
        _sessionService = sessionService;
        _stringLocalizer = stringLocalizer;

        // Subscribes this instance, as soon as it is constructed, for every message type it
        // implements IRecipient for, here DuplicatedScenesMessage.
        messenger.RegisterAll(this);
    }

    /// <inheritdoc/>
    public async void Receive(DuplicatedScenesMessage message)
    {
        // The scenes are backed up first, and the names this returns are listed in the dialog next
        // to the session's own scene names.
        var backedUpScenes = BackupOldDuplicatedScenes(message.ValidationResult.Groups);

        // Flattens every duplicate group into one list of file names. For example, groups holding
        // x/a and y/b give the two lines "a" and "b".
        var sessionScenes = message.ValidationResult.Groups
            .SelectMany(g => g.Scenes.Select(s => _fileSystem.Path.GetFileName(s.SceneMetadata.Name)))
            .ToArray();

        var content = _stringLocalizer.GetString("Sessions_DuplicatedSceneIdentifiersContent", string.Join('\n', sessionScenes), string.Join('\n', backedUpScenes));

        // The session is closed only after the user acknowledges this dialog.
        await _dialogService.ShowPositiveDialog(_stringLocalizer.GetString("Sessions_DuplicatedSceneIdentifiersTitle"), content,
            _stringLocalizer.GetString("General_Ok"));

        // An owner deletes the session, while any other participant leaves it. Both run under a
        // busy dialog and pass CancellationToken.None, so neither can be cancelled from here.
        if (_sessionService.IsSessionOwner)
        {
            await _busyDialogService.ShowBusyDialog(async () =>
            {
                await _sessionService.Delete(CancellationToken.None);
            }, _stringLocalizer.GetString("SessionInfo_StopSession"), CancellationToken.None);
        }
        else
        {
            await _busyDialogService.ShowBusyDialog(async () =>
            {
                await _sessionService.Leave(CancellationToken.None);
            }, _stringLocalizer.GetString("Sessions_LeavingSession"), CancellationToken.None);
        }
    }

    /// <inheritdoc/>
    protected override Task<(string identifier, string version)> GetLobbySceneData(CancellationToken cancellationToken)
    {
        // With no session there is no default scene, so a null identifier and a null version are
        // returned instead of throwing.
        if (!_sessionService.IsInSession)
        {
            _logger.LogError("Lobby scene cannot be obtained if there is no active session");
            return Task.FromResult((default(string), default(string)));
        }

        var session = _sessionService.Session;
        // DefaultSceneIndex must be set and within the range of Scenes, because a null index makes
        // .Value throw. A null Scenes list yields a null scene and so two null values.
        var defaultSessionScene = session.Scenes?[session.DefaultSceneIndex!.Value];
        return Task.FromResult((defaultSessionScene?.Identifier, defaultSessionScene?.Version))!;
    }

    /// <inheritdoc/>
    public override Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken)
    {
        if (!_sessionService.IsInSession)
        {
            _logger.LogError("Scenes cannot be obtained if there is no active session");
            return Task.FromResult(Enumerable.Empty<SceneData>());
        }

        var session = _sessionService.Session;
        var sessionScenes = new List<SceneData>();
        if (session.Scenes != null)
        {
            foreach (var scene in session.Scenes)
            {
                // IndexOf finds the first equal scene. With three scenes and DefaultSceneIndex 1,
                // only the second scene is built as default; a null index throws here.
                var isDefault = session.Scenes.IndexOf(scene) == _sessionService.Session.DefaultSceneIndex!.Value;
                sessionScenes.Add(BuildSceneData(scene, isDefault));
            }
        }

        return Task.FromResult(sessionScenes.AsEnumerable());
    }

    /// <inheritdoc/>
    public override Task<SceneData> GetScene(string identifier, string version, CancellationToken cancellationToken)
    {
        if (!_sessionService.IsInSession)
        {
            _logger.LogError("Scene cannot be obtained if there is no active session");
            return Task.FromResult<SceneData>(null!);
        }

        // Unlike the other queries, an unknown identifier and version do not give an empty result;
        // see BuildSceneData.
        return Task.FromResult(BuildSceneData(identifier, version));
    }

    /// <summary>
    /// Resolves the file path of a scene.
    /// </summary>
    /// <param name="sceneIdentifier">The scene identifier.</param>
    /// <param name="sceneVersion">The scene version.</param>
    /// <returns>The <paramref name="sceneIdentifier"/> and <paramref name="sceneVersion"/> scene file path.</returns>
    private string FilePathResolver(string sceneIdentifier, string sceneVersion)
    {
        // Gets the scene's file path from the scenes file service, turns it into an absolute URL
        // for the current request, then path-encodes it. This needs a current HttpContext, so it
        // only works while a request is being handled.
        var filePath = _scenesFileService.GetFilePath(sceneIdentifier, sceneVersion, true);
        return UrlTools.PathEncode(_httpContextAccessor.HttpContext!.Request.AbsoluteContent(filePath));
    }

    /// <summary>
    /// Builds a <see cref="SceneData"/> from the scene identified by the provided identifier and version.
    /// If the scene can't be found, an invalid <see cref="SceneData"/> is built.
    /// </summary>
    /// <param name="sceneIdentifier">The scene identifier.</param>
    /// <param name="sceneVersion">The scene version.</param>
    /// <returns>The <see cref="SceneData"/>.</returns>
    private SceneData BuildSceneData(string sceneIdentifier, string sceneVersion)
    {
        // A null session or a null index makes this lifted comparison false, so only an explicitly
        // negative index is rejected here.
        if (_sessionService.Session?.DefaultSceneIndex! < 0)
        {
            throw new InvalidOperationException("Session's default scene is not set. DefaultSceneIndex = -1");
        }

        // Both the identifier and the version must match ordinally, which is case-sensitive. First
        // throws InvalidOperationException when no scene matches.
        var scene = _sessionService.Session!.Scenes!.First(s => s.Identifier.Equals(sceneIdentifier, StringComparison.Ordinal)
            && s.Version.Equals(sceneVersion, StringComparison.Ordinal));
        // Whether the scene is the default comes from comparing its position with
        // DefaultSceneIndex, the same test GetAllScenes uses.
        var isDefault = _sessionService.Session.Scenes.IndexOf(scene) == _sessionService.Session.DefaultSceneIndex!.Value;
        return BuildSceneData(scene, isDefault);
    }

    /// <summary>
    /// Build a <see cref="SceneData"/> from a <see cref="SceneSessionData"/>.
    /// </summary>
    /// <param name="scene">The <see cref="SceneSessionData"/> instance.</param>
    /// <param name="isDefault">Determines whether the scene is the default scene.</param>
    /// <returns>The <see cref="SceneData"/>.</returns>
    private SceneData BuildSceneData(SceneSessionData scene, bool isDefault)
    {
        // Passes FilePathResolver as a delegate, so the base class builds the scene's URL through
        // this class's request-based resolution.
        return BuildSceneData(scene.Identifier, scene.Version, isDefault, FilePathResolver, string.Empty);
    }
}
