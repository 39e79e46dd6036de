/*
 * Handles the LaunchProcess command: it reads a JSON ProcessData from the message and starts the
 * component it names. For the Unity client it resolves the application by id, downloads it when
 * the resolver says an update is due, and prepares the scenes' native assemblies. It then builds
 * the launch arguments and environment variables, sends a Loading status and starts the
 * executable. For the networking server it hands off to the networking handler. Any other name
 * matches no case and nothing happens.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Applications.Unity;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Library.Processes;
using Lorronix.Library.Serialization.Json;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Monitor.Library.Applications;
using Lorronix.Monitor.Library.Serialization;

namespace Lorronix.Monitor.Library.Communication.MessageHandlers
{
    internal sealed class ProcessLaunchMessageHandler : IMessageHandler
    {
        private readonly IApplicationDownloader _applicationDownloader;
        private readonly IApplicationResolver _applicationResolver;
        private readonly IFileSystem _fileSystem;
        private readonly ILogger<ProcessLaunchMessageHandler> _logger;
        private readonly IMessageSenderService _messageSenderService;
        private readonly INetworkingServerCommunicationHandler _networkingServerCommunicationHandler;
        private readonly IProcessService _processService;
        private readonly ISystemTextJsonSerializer _systemTextJsonSerializer;
        private readonly IScenesNativeAssembliesResolver _scenesNativeAssembliesResolver;
        private readonly IUnityArgumentsBuilder _unityArgumentsBuilder;

        public ProcessLaunchMessageHandler(
            IApplicationDownloader applicationDownloader,
            IApplicationResolver applicationResolver,
            IFileSystem fileSystem,
            ILogger<ProcessLaunchMessageHandler> logger,
            IMessageSenderService messageSenderService,
            INetworkingServerCommunicationHandler networkingServerCommunicationHandler,
            IProcessService processService,
            ISystemTextJsonSerializer systemTextJsonSerializer,
            IScenesNativeAssembliesResolver scenesNativeAssembliesResolver,
            IUnityArgumentsBuilder unityArgumentsBuilder)
        {
            _applicationDownloader = applicationDownloader;
            _applicationResolver = applicationResolver;
            _fileSystem = fileSystem;
            _logger = logger;
            _messageSenderService = messageSenderService;
            _networkingServerCommunicationHandler = networkingServerCommunicationHandler;
            _processService = processService;
            _systemTextJsonSerializer = systemTextJsonSerializer;
            _scenesNativeAssembliesResolver = scenesNativeAssembliesResolver;
            _unityArgumentsBuilder = unityArgumentsBuilder;
        }

        #region IMessageHandler

        public bool CanHandle(string command)
        {
            return command.Equals("LaunchProcess", StringComparison.Ordinal);
        }

        /// <summary>
        /// Entry point for the message pipeline; it runs InternalHandle with no cancellation token.
        /// </summary>
        public async void Handle(MessageDefinition messageDefinition)
        {
            await InternalHandle(messageDefinition, CancellationToken.None);
        }

        #endregion

        #region Internal methods

        internal async Task InternalHandle(MessageDefinition messageDefinition, CancellationToken cancellationToken)
        {
            await using Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(messageDefinition.Data));

            ProcessData processData = await _systemTextJsonSerializer.DeserializeAsync(stream, MonitorJsonSerializerContext.Default.ProcessData, cancellationToken);

            // The launch receives CancellationToken.None rather than the token given here, so only
            // the deserialization above observes cancellationToken.
            await LaunchProcess(processData, CancellationToken.None);
        }

        #endregion

        #region Private methods

        private async Task LaunchProcess(ProcessData processData, CancellationToken cancellationToken)
        {
            switch (processData.Name)
            {
                case CommunicationIds.Unity:
                    // ApplicationId is required for Unity. Without it the launch fails before any
                    // resolver, download or status work.
                    if (!processData.Parameters.TryGetValue(UnityParameterKeys.ApplicationId, out object? applicationIdParameter))
                    {
                        throw new InvalidOperationException($"Missing {UnityParameterKeys.ApplicationId} parameter");
                    }

                    // The id is the parameter object's ToString text. HasToUpdate on the next line
                    // yields, in one tuple, whether a download is due, the file path and server
                    // timestamp passed to the downloader, and the executable's file name.
                    string applicationId = applicationIdParameter.ToString();
                    (bool hasToUpdate, string filePath, ulong serverTimestamp, string executableFilename) = await _applicationResolver.HasToUpdate(applicationId, cancellationToken);
                    // Returns without a status message or a log entry when the resolver gives no
                    // file path or no executable name.
                    if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(executableFilename))
                    {
                        return;
                    }
                    if (hasToUpdate)
                    {
                        // The download finishes before the executable path is built, so the launch
                        // below uses the updated files.
                        await _applicationDownloader.Download(applicationId, filePath, serverTimestamp, cancellationToken);
                    }

                    // The executable sits directly under the application's absolute folder from
                    // the resolver. For example, folder apps/a1 and file client.exe give
                    // apps/a1/client.exe with the platform's separator.
                    var applicationFilePath = _fileSystem.Path.Combine(_applicationResolver.GetAbsolutePath(applicationId), executableFilename);

                    // Process Scenes Native Assemblies
                    await _scenesNativeAssembliesResolver.Process(cancellationToken);
                    // Built after Process has run; its PATH entry reads the resolver's
                    // CurrentDirectoryPath at that moment.
                    var environmentVariables = GetEnvironmentVariables(processData);

                    _logger.LogInformation("Trying to launch process: [Name = {Name}] [Path = {ApplicationFilePath}]", CommunicationIds.Unity, applicationFilePath);
                    // Only an existing executable is launched. When the check fails, the error is
                    // logged and no status message is sent.
                    if (_processService.ProcessExists(applicationFilePath))
                    {
                        // Build Unity arguments
                        var unityArguments = _unityArgumentsBuilder.Build(processData.Parameters);

                        // Set loading state to make visible loading UI to simulate progress.
                        await _messageSenderService.Send(new Message<StatusData>
                        {
                            Type = "StatusChanged",
                            Data = new StatusData
                            {
                                Group = CommunicationIds.Unity,
                                Name = CommunicationIds.Loading
                            }
                        }, CancellationToken.None);

                        // The launch is named after processData.Name, which equals the Unity id in
                        // this branch. The arguments and environment variables built above go
                        // along with the executable path.
                        _processService.LaunchProcess(processData.Name, applicationFilePath, unityArguments, environmentVariables, false);
                    }
                    else
                    {
                        _logger.LogError("Process not found: [Name = {Name}]", processData.Name);
                    }
                    break;
                case CommunicationIds.NetworkingServer:
                    // Port choice and status messages for the networking server are handled inside
                    // that handler.
                    await _networkingServerCommunicationHandler.StartNetworkingServer(processData, cancellationToken);
                    break;
            }
        }

        /// <summary>
        /// Builds the child process's environment. A PATH entry puts the resolver's current
        /// directory in front of the literal %PATH% token; for example, directory native gives
        /// native;%PATH%. Up to three more values are copied from the message parameters under
        /// their own key names. Absent parameters are left out, and present ones are stored as
        /// their ToString text.
        /// </summary>
        private Dictionary<string, string> GetEnvironmentVariables(ProcessData data)
        {
            var environmentVariables = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { "PATH", $"{_scenesNativeAssembliesResolver.CurrentDirectoryPath};%PATH%" }
            };

            if (data.Parameters.TryGetValue(CommunicationMessageParameterKeys.KeycloakRefreshToken, out object? keycloakRefreshToken))
            {
                environmentVariables.Add(CommunicationMessageParameterKeys.KeycloakRefreshToken, keycloakRefreshToken.ToString());
            }
            if (data.Parameters.TryGetValue(CommunicationMessageParameterKeys.NextcloudUserName, out object? nextcloudUserName))
            {
                environmentVariables.Add(CommunicationMessageParameterKeys.NextcloudUserName, nextcloudUserName.ToString());
            }
            if (data.Parameters.TryGetValue(CommunicationMessageParameterKeys.NextcloudAppPassword, out object? nextcloudAppPassword))
            {
                environmentVariables.Add(CommunicationMessageParameterKeys.NextcloudAppPassword, nextcloudAppPassword.ToString());
            }

            return environmentVariables;
        }

        #endregion
    }
}
