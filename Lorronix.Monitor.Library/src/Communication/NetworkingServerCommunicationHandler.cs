/*
 * Starts and stops the networking server for the launch and close handlers, keeping listeners
 * informed through StatusChanged messages grouped under the networking server id. Starting picks
 * the port, reports Loading, and stops any running instance. It then starts with the configured
 * protocol and reports Loaded, or reports Error followed by Closed when that part throws. Stopping
 * reports Closing, stops the server and reports Closed. Every message uses the caller's
 * cancellation token.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Networking;

namespace Lorronix.Monitor.Library.Communication
{
    internal sealed class NetworkingServerCommunicationHandler : INetworkingServerCommunicationHandler
    {
        #region Private fields

        private readonly INetworkingServer _networkingServer;
        private readonly ILogger<NetworkingServerCommunicationHandler> _logger;
        private readonly IMessageSenderService _messageSenderService;
        private readonly CommunicationOptions _communicationOptions;

        #endregion

        #region Constructors

        public NetworkingServerCommunicationHandler(
            INetworkingServer networkingServer,
            ILogger<NetworkingServerCommunicationHandler> logger,
            IOptions<CommunicationOptions> communicationOptionsAccessor,
            IMessageSenderService messageSenderService)
        {
            _networkingServer = networkingServer;
            _logger = logger;
            _communicationOptions = communicationOptionsAccessor.Value;
            _messageSenderService = messageSenderService;
        }

        #endregion

        #region INetworkingServerCommunicationHandler

        public async Task StartNetworkingServer(ProcessData data, System.Threading.CancellationToken cancellationToken)
        {
            int port;
            // A NetworkingPort parameter takes precedence over the configured port. Its text is
            // parsed as an invariant-culture integer; for example, "7777" gives 7777.
            if (data.Parameters.TryGetValue("NetworkingPort", out object? parameterValue))
            {
                // On failure TryParse leaves port at 0. The error log is the only trace, and the
                // code goes on with that value.
                if (!int.TryParse(parameterValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                {
                    _logger.LogError("Port could not be parsed, incorrect format: {Parameter}", parameterValue);
                }
            }
            else
            {
                // Without the parameter, the configured NetworkingServerPort is used, the same
                // setting MonitorUnityArgumentsBuilder uses for a default NetworkingHost.
                port = _communicationOptions.NetworkingServerPort.Value;
            }

            // Loading is reported before the stop below, so listeners see the start attempt begin
            // even when a server was already running.
            await _messageSenderService.Send(new Message<StatusData>
            {
                Type = "StatusChanged",
                Data = new StatusData
                {
                    Group = CommunicationIds.NetworkingServer,
                    Name = CommunicationIds.Loading
                }
            }, cancellationToken);

            // First stop server if it is running
            await _networkingServer.Stop(cancellationToken);

            // Only Start and the Loaded send are guarded. An exception from the stop call above
            // reaches the caller without the Error and Closed messages.
            try
            {
                await _networkingServer.Start(_communicationOptions.NetworkingServerProtocol, port, cancellationToken);

                // If no exceptions, we are ready
                _logger.LogInformation("Server listening port {Port}", port);

                await _messageSenderService.Send(new Message<StatusData>
                {
                    Type = "StatusChanged",
                    Data = new StatusData
                    {
                        Group = CommunicationIds.NetworkingServer,
                        Name = CommunicationIds.Loaded
                    }
                }, cancellationToken);
            }
            catch (Exception exception)
            {
                // Any exception type lands here. The Error status is followed by Closed, so
                // listeners end in a closed state rather than loading.
                _logger.LogError(exception, "Error starting server on port {Port}, it could be in use.", port);

                await _messageSenderService.Send(new Message<StatusData>
                {
                    Type = "StatusChanged",
                    Data = new StatusData
                    {
                        Group = CommunicationIds.NetworkingServer,
                        Name = CommunicationIds.Error
                    }
                }, cancellationToken);

                await _messageSenderService.Send(new Message<StatusData>
                {
                    Type = "StatusChanged",
                    Data = new StatusData
                    {
                        Group = CommunicationIds.NetworkingServer,
                        Name = CommunicationIds.Closed
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// Reports Closing, stops the server and reports Closed. The close handler calls this for
        /// the networking server id.
        /// </summary>
        public async Task StopNetworkingServer(System.Threading.CancellationToken cancellationToken)
        {
            await _messageSenderService.Send(new Message<StatusData>
            {
                Type = "StatusChanged",
                Data = new StatusData
                {
                    Group = CommunicationIds.NetworkingServer,
                    Name = CommunicationIds.Closing
                }
            }, cancellationToken);

            // First stop server if it is running
            await _networkingServer.Stop(cancellationToken);

            // Closed is sent only after Stop completes without throwing.
            await _messageSenderService.Send(new Message<StatusData>
            {
                Type = "StatusChanged",
                Data = new StatusData
                {
                    Group = CommunicationIds.NetworkingServer,
                    Name = CommunicationIds.Closed
                }
            }, cancellationToken);
        }

        #endregion
    }
}
