/*
 * Launches the current session's application as a Unity process and tracks whether that process is
 * running. Start takes the application from the consumed session and has the application processor
 * prepare that identifier and version off the calling thread. LaunchProcess then resolves the
 * executable, builds Unity arguments from Data, prepares the scenes' native assemblies and starts
 * the process with credentials in its environment. Data.IsRunning is the shared state behind
 * IsRunning, CanStart and CanStop. It is set on launch and cleared when the process service
 * reports an exit, and each change is announced with a PlayStatusChangedMessage.
 */
using System.IO.Abstractions;
using CommunityToolkit.Mvvm.Messaging;
using FluentResults;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Content;
using Lorronix.Library.Applications.Services;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.Identity;
using Lorronix.Library.Processes;
using Lorronix.Library.Processes.Events;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Library.Messages;
using Lorronix.Player.Library.Resources;
using Lorronix.Applications.Unity;

namespace Lorronix.Player.Library.Sessions;

/// <summary>
/// Implements <see cref="IPlayService"/>.
/// </summary>
internal sealed class DefaultPlayService : IPlayService, IRecipient<SessionStatusChangedMessage>
{
    public bool IsRunning
    {
        get => Data.IsRunning;
    }
    public bool CanStart
    {
        // Starting needs an active session and no process already running from this service.
        get => _sessionService.IsInSession && !IsRunning;
    }
    public bool CanStop
    {
        get => IsRunning;
    }
    public PlayData Data { get; } = new();

    private ApplicationSessionData? _applicationSessionData;
    private readonly IApplicationEntryPointResolver _applicationEntryPointResolver;
    private readonly IApplicationsFileService _applicationsFileService;
    private readonly IApplicationProcessor _applicationProcessor;
    private readonly IFileSystem _fileSystem;
    private readonly IMessenger _messenger;
    private readonly IProcessService _processService;
    private readonly IScenesNativeAssembliesResolver _scenesNativeAssembliesResolver;
    private readonly ISessionConsumerService _sessionService;
    private readonly IUnityArgumentsBuilder _unityArgumentsBuilder;
    private readonly NextcloudContext _nextcloudContext;
    private readonly IdentityContext _identityContext;

    /// <summary>
    /// Creates a new instance of <see cref="DefaultPlayService"/> class.
    /// </summary>
    public DefaultPlayService(IApplicationEntryPointResolver applicationEntryPointResolver,
        IApplicationsFileService applicationsFileService,
        IApplicationProcessor applicationProcessor,
        IFileSystem fileSystem,
        IMessenger messenger,
        IOptions<IdentityContext> identityContextAccessor,
        IOptions<NextcloudContext> nextcloudContextAccessor,
        IProcessService processService,
        IScenesNativeAssembliesResolver scenesNativeAssembliesResolver,
        ISessionConsumerService sessionService,
        IUnityArgumentsBuilder unityArgumentsBuilder)
    {
        _applicationEntryPointResolver = applicationEntryPointResolver;
        _applicationsFileService = applicationsFileService;
        _applicationProcessor = applicationProcessor;
        _fileSystem = fileSystem;
        _messenger = messenger;
        _processService = processService;
        _scenesNativeAssembliesResolver = scenesNativeAssembliesResolver;
        _sessionService = sessionService;
        _unityArgumentsBuilder = unityArgumentsBuilder;
        _nextcloudContext = nextcloudContextAccessor.Value;
        _identityContext = identityContextAccessor.Value;

        // Register the messages
        _messenger.RegisterAll(this);
        // Stays subscribed for the service's lifetime, so exits reported by the process service
        // reset Data and clean up the prepared application.
        processService.OnProcessExited += OnProcessExited;
    }

    /// <summary>
    /// Sends an initial status message so listeners read IsRunning and CanStart before any launch
    /// happens.
    /// </summary>
    public void Init()
    {
        _messenger.Send(new PlayStatusChangedMessage());
    }

    ///<inheritdoc />
    public async Task<ResultBase> Start(CancellationToken cancellationToken)
    {
        // Kept in a field because ClearApplicationData needs the same identifier and version
        // later, on a failed launch or on process exit.
        _applicationSessionData = _sessionService.Session?.Application;
                
        // The download is executed using a TCS to avoid the task is executed on UI thread
        var prepareTcs = new TaskCompletionSource<ResultBase>();
        await Task.Run(async () =>
        {
            var result = await _applicationProcessor.Prepare(_applicationSessionData.Identifier, _applicationSessionData.Version, cancellationToken);
            prepareTcs.SetResult(result);
        }, cancellationToken);
        // A failed preparation is returned unchanged and nothing is launched.
        var prepareResult = await prepareTcs.Task;
        if (!prepareResult.IsSuccess)
        {
            return prepareResult;
        }

        // An absolute path is needed here because it is combined with the resolved entry-point
        // file name to form the executable path.
        var launchDirectory = _applicationsFileService.GetDirectoryPath(_applicationSessionData.Identifier,
            _applicationSessionData.Version, isRelative: false);
        return await LaunchProcess(launchDirectory, cancellationToken);
    }

    private async Task<ResultBase> LaunchProcess(string applicationDirectoryPath, CancellationToken cancellationToken)
    {
        var exeName = await _applicationEntryPointResolver.Resolve(applicationDirectoryPath, cancellationToken);
        var applicationExecutableFilePath = _fileSystem.Path.Combine(applicationDirectoryPath, exeName);
        var args = GetAppArgs();
        // Must run before the environment dictionary is built, because the PATH entry reads the
        // resolver's CurrentDirectoryPath.
        await _scenesNativeAssembliesResolver.Process(cancellationToken);
        // PATH puts the scene native assemblies directory ahead of the existing path. The refresh
        // token and Nextcloud credentials reach the launched process as environment variables, not
        // as launch arguments.
        var environmentVariables = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            {"PATH", _scenesNativeAssembliesResolver.CurrentDirectoryPath + ";%PATH%"},
            {"KeycloakRefreshToken", _identityContext.RefreshToken},
            {"NextcloudUserName", _nextcloudContext.LoginName},
            {"NextcloudAppPassword", _nextcloudContext.AppPassword}
        };
        // If the launch throws, the prepared application and the native assemblies directory are
        // cleared and Data.IsRunning stays false.
        try
        {
            _processService.LaunchProcess("Unity", applicationExecutableFilePath, args, environmentVariables, hidden: false);
            Data.IsRunning = true;
            NotifyPlayStatus();
            return Result.Ok();
        }
        catch (Exception e)
        {
            ClearApplicationData();
            return Result.Fail(new Error("Could not launch process").CausedBy(e));
        }
    }

    private void OnProcessExited(object? sender, ProcessExitedEventArgs e)
    {
        // Only clear application data if the name of the process is the good one
        if (e.Name.Equals("Unity", StringComparison.Ordinal))
        {
            ClearApplicationData();
        }
                
        // The running state is reset for any exit that has a sender, whatever the process name.
        // The name check above guards only the cleanup.
        if (sender is not null)
        {
            Data.IsRunning = false;
            NotifyPlayStatus();
        }
    }

    private void ClearApplicationData()
    {
        _applicationProcessor.Clear(_applicationSessionData.Identifier, _applicationSessionData.Version);
        _scenesNativeAssembliesResolver.TryToClearDirectory();
    }

    /// <summary>
    /// Builds the Unity arguments from Data. AvatarName is always added, even when null; Tracker 0
    /// is added only in VR; HandTracker and ExtraParameters are added only when set. For example,
    /// IsVR true with HandTracker 2 gives AvatarName, Tracker 0 and HandTracker 2.
    /// </summary>
    private string GetAppArgs()
    {
        Dictionary<string, object?> arguments = new(StringComparer.Ordinal) {{"AvatarName", Data.AvatarName}};
        if (Data.IsVR)
        {
            arguments.Add("Tracker", 0);
        }
        if (Data.HandTracker != null)
        {
            arguments.Add("HandTracker", Data.HandTracker);
        }

        if (Data.ExtraParameters != null)
        {
            arguments.Add("ExtraParameters", Data.ExtraParameters);
        }

        return _unityArgumentsBuilder.Build(arguments);
    }

    ///<inheritdoc />
    public void Receive(SessionStatusChangedMessage message)
    {
        // Messages without a session id, or arriving while not in a session, are ignored.
        // Otherwise the play status is announced again so listeners re-read CanStart.
        if (string.IsNullOrEmpty(message.SessionId) || !_sessionService.IsInSession)
        {
            return;
        }

        NotifyPlayStatus();
    }
    private void NotifyPlayStatus()
    {
        _messenger.Send(new PlayStatusChangedMessage());
    }
}
