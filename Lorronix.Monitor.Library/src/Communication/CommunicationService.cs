/*
 * Keeps the monitor's SignalR connection to a server alive. Start finds the server, either by
 * discovery when no host is set or by waiting until the given host reports this machine's
 * equipment as enabled. It then authenticates, connects the hub and announces the monitor as
 * loaded. A disconnect from the connector leads to Reconnect, which reports the lost link, waits
 * and dispatches Start again unless Stop has run in between. Exits of the two processes named in
 * IsGroup are forwarded to the server as closed groups. Host and port are written back into the
 * CommunicationOptions instance, so Start, Reconnect and GetServerAddress all see the same values.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Application;
using Lorronix.Communication.Context;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Communication.SignalR;
using Lorronix.Communication.SignalR.Events;
using Lorronix.Library.Processes;
using Lorronix.Library.Processes.Events;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Monitor.Library.CommandLine;
using Lorronix.Monitor.Library.Communication.Events;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Library.Discover;

namespace Lorronix.Monitor.Library.Communication
{
    internal sealed class CommunicationService : ICommunicationService, IAsyncDisposable
    {
        /// <summary>
        /// Subscribed to in the constructor; both subscriptions are removed again in Stop and
        /// DisposeAsync.
        /// </summary>
        private readonly SignalRConnector _connector;
        private readonly IApplicationDispatcherService _applicationDispatcherService;
        private readonly IAuthenticationCommunicationHandler _authenticationCommunicationHandler;
        private readonly IAutoDiscover _autoDiscover;
        private readonly IEquipmentCommunicationHandler _equipmentCommunicationHandler;
        private readonly ILogger<CommunicationService> _logger;
        private readonly IMessageSenderService _messageSenderService;
        private readonly IProcessService _processService;
        private readonly IScenesNativeAssembliesResolver _scenesNativeAssembliesResolver;
        /// <summary>
        /// Receives the server address string built by UpdateHostUri.
        /// </summary>
        private readonly CommunicationContext _communicationContext;
        /// <summary>
        /// Options instance that Start and Reconnect change in place: ServerHost and ServerPort
        /// hold the server in use and are cleared when it must be found again.
        /// </summary>
        private readonly CommunicationOptions _communicationOptions;
        /// <summary>
        /// Only its ServerHost is read, to tell whether the host was given at startup or found by
        /// discovery.
        /// </summary>
        private readonly MonitorCommandLineOptions _monitorCommandLineOptions;
        /// <summary>
        /// Start stores the host URI here before the hub connection is initialized;
        /// MonitorHubClientBuilder reads it when it logs in for a token.
        /// </summary>
        private readonly MonitorCommunicationContext _monitorCommunicationContext;

        /// <summary>
        /// Set when the connector reports a refusal and cleared at each Start. It makes Reconnect
        /// wait KeepAliveInterval instead of InitialReconnectDelay, and it is passed along in every
        /// status event.
        /// </summary>
        private bool _connectionRefused;

        /// <summary>
        /// Set by Stop and cleared at each Start, so a reconnect still waiting when Stop is called
        /// does not start the service again.
        /// </summary>
        private bool _stopped;

        /// <summary>
        /// Starts with an empty handler so raising it needs no subscriber; DisposeAsync resets it
        /// the same way to drop subscribers.
        /// </summary>
        public event EventHandler<ConnectionStatusChangedEventArgs> OnConnectionStatusChanged = (sender, e) => { };

        public bool Connected
        {
            get
            {
                return _connector.IsConnected;
            }
        }

        /// <summary>
        /// Wait in milliseconds between NotifyLoaded attempts; it can be set from within the
        /// assembly.
        /// </summary>
        internal int MillisecondsDelay { get; set; } = 1000;

        public CommunicationService(IApplicationDispatcherService applicationDispatcherService, IAuthenticationCommunicationHandler authenticationCommunicationHandler, IAutoDiscover autoDiscover,
            IEquipmentCommunicationHandler equipmentCommunicationHandler, ILogger<CommunicationService> logger, IMessageSenderService messageSenderService, IOptions<CommunicationOptions> communicationOptionsAccessor,
            IOptions<CommunicationContext> communicationContextAccessor, IOptions<MonitorCommandLineOptions> monitorCommandLineOptionsAccessor, IOptions<MonitorCommunicationContext> monitorCommunicationContextAccessor,
            IProcessService processService, IScenesNativeAssembliesResolver scenesNativeAssembliesResolver, SignalRConnector signalRConnector)
        {
            _applicationDispatcherService = applicationDispatcherService;
            _authenticationCommunicationHandler = authenticationCommunicationHandler;
            _autoDiscover = autoDiscover;
            _equipmentCommunicationHandler = equipmentCommunicationHandler;
            _logger = logger;
            _messageSenderService = messageSenderService;
            _processService = processService;
            _scenesNativeAssembliesResolver = scenesNativeAssembliesResolver;

            _communicationContext = communicationContextAccessor.Value;
            _communicationOptions = communicationOptionsAccessor.Value;
            _monitorCommandLineOptions = monitorCommandLineOptionsAccessor.Value;
            _monitorCommunicationContext = monitorCommunicationContextAccessor.Value;

            _processService.OnProcessExited += OnProcessExited;

            _connector = signalRConnector;
            _connector.OnConnectionRefused += OnConnectorConnectionRefused;
            _connector.OnDisconnected += OnConnectorDisconnected;
        }

        /// <summary>
        /// Tells the server that the given group closed, as a StatusChanged message with Name
        /// "Closed"; used for process exits, Stop and DisposeAsync.
        /// </summary>
        private async Task NotifyExited(string name, CancellationToken cancellationToken)
        {
            await _messageSenderService.Send(new Message<StatusData>
            {
                Type = "StatusChanged",
                Data = new StatusData { Group = name, Name = "Closed" }
            }, cancellationToken);
        }

        /// <summary>
        /// Runs as an event handler, so it returns void; a failure to send is caught and logged
        /// here rather than escaping the handler.
        /// </summary>
        private async void OnProcessExited(object sender, ProcessExitedEventArgs e)
        {
            // An exit of this process also asks the scenes native assemblies resolver to clear its
            // directory; the name is also one of the two groups.
            if (e.Name.Equals("Unity", StringComparison.Ordinal))
            {
                _scenesNativeAssembliesResolver.TryToClearDirectory();
            }

            if (IsGroup(e.Name))
            {
                try
                {
                    await NotifyExited(e.Name, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Could not notify exit of {Name}", e.Name);
                }
            }
        }

        /// <summary>
        /// Only these two process names are reported to the server; the comparison is ordinal, so
        /// case must match exactly.
        /// </summary>
        private static bool IsGroup(string name)
        {
            return name.Equals("Unity", StringComparison.Ordinal) ||
                name.Equals("NetworkingServer", StringComparison.Ordinal);
        }

        /// <summary>
        /// Only records the refusal; reconnecting happens in OnConnectorDisconnected.
        /// </summary>
        private void OnConnectorConnectionRefused(object sender, ConnectionRefusedEventArgs e)
        {
            _logger.LogError("Connection refused: {Reason}", e.Reason);
            _connectionRefused = true;
        }

        /// <summary>
        /// Logs whether the link failed or was closed, then starts the reconnect cycle in both
        /// cases.
        /// </summary>
        private async void OnConnectorDisconnected(object sender, DisconnectedEventArgs e)
        {
            if (e.Exception is not null)
            {
                _logger.LogError(e.Exception, "Connection failed");
            }
            else
            {
                _logger.LogInformation("Connection closed");
            }

            await Reconnect();
        }

        private async Task Reconnect()
        {
            _logger.LogInformation("Reconnect");

            // When the host did not come from the command line, it was found by discovery, so it
            // is dropped and the next Start discovers the server again; a host given on the
            // command line is kept.
            if (string.IsNullOrEmpty(_monitorCommandLineOptions.ServerHost))
            {
                _communicationOptions.ServerHost = null;
            }

            // Subscribers learn the link is down before the wait, and the refused flag tells them
            // why.
            ConnectionChanged(false);

            // Both intervals are read as seconds and must have values, since .Value on an empty
            // nullable throws. Example: with KeepAliveInterval 30, a refused connection waits 30
            // seconds before retrying.
            if (_connectionRefused)
            {
                await Task.Delay(TimeSpan.FromSeconds(_communicationOptions.KeepAliveInterval.Value), CancellationToken.None);
            }
            else
            {
                await Task.Delay(TimeSpan.FromSeconds(_communicationOptions.InitialReconnectDelay.Value), CancellationToken.None);
            }

            // Stop may have been called during the wait; returning here leaves the service
            // stopped.
            if (_stopped)
            {
                return;
            }

            // Start runs through the application dispatcher rather than on this continuation.
            _applicationDispatcherService.Dispatch(Dispatch);
        }

        /// <summary>
        /// Adapter for the dispatcher. The bool from Start is discarded, so a failed attempt
        /// schedules no further try from here.
        /// </summary>
        private async void Dispatch()
        {
            await Start(CancellationToken.None);
        }

        /// <summary>
        /// Raises the status event with the current refused flag alongside the connected value.
        /// </summary>
        private void ConnectionChanged(bool connected)
        {
            _logger.LogInformation("OnConnectionChanged: {Connected}", connected);
            OnConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(connected, _connectionRefused));
        }

        /// <summary>
        /// Returns true only when the hub is connected and Loaded was announced; connection and
        /// notification errors are logged and give false. Discovery and the equipment check run
        /// before the try, so their exceptions, including cancellation, reach the caller.
        /// </summary>
        public async Task<bool> Start(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Starting SignalR Communication ({ServerHost}:{ServerPort})", _communicationOptions.ServerHost, _communicationOptions.ServerPort);

            // Both flags are reset for this attempt, so a refusal from an earlier attempt no
            // longer affects the reconnect wait.
            _connectionRefused = false;
            _stopped = false;

            // Clearing the port first means that, if discovery throws, the options hold neither
            // host nor port.
            if (string.IsNullOrEmpty(_communicationOptions.ServerHost))
            {
                _communicationOptions.ServerPort = null;
                var (host, port) = await _autoDiscover.SearchServer(cancellationToken);
                _communicationOptions.ServerHost = host;
                _communicationOptions.ServerPort = port;
            }
            else
            {
                // With a known host, this waits until the server reports this machine's equipment
                // as found and enabled; ServerPort must then have a value.
                await _equipmentCommunicationHandler.CheckEquipmentStatus(_communicationOptions.ServerHost, _communicationOptions.ServerPort.Value, cancellationToken);
            }

            try
            {
                var hostUri = UpdateHostUri(_communicationOptions.ServerProtocol, _communicationOptions.ServerHost, _communicationOptions.ServerPort);

                await _authenticationCommunicationHandler.Auth(hostUri.AbsoluteUri, cancellationToken);

                var hubUri = new Uri(hostUri, _communicationOptions.ServerHubEndpoint);

                // Must come before Initialize and Start, because the hub client builder reads this
                // host when the connection asks for an access token.
                _monitorCommunicationContext.Host = hostUri;
                // The name is the same string MonitorHubClientBuilder returns as its Name.
                await _connector.Initialize("MonitorHubClient", hubUri, cancellationToken);
                await _connector.Start(cancellationToken);

                var connected = _connector.IsConnected;

                // Reports the outcome either way, so a failed start also raises the status event
                // with false.
                ConnectionChanged(connected);

                if (!connected)
                {
                    return false;
                }

                // Its exceptions, including the last one after all retries, are caught below and
                // turn into false.
                await NotifyLoaded(cancellationToken);


            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Connection error");

                return false;
            }

            return true;
        }

        public Uri GetServerAddress()
        {
            if (!string.IsNullOrEmpty(_communicationOptions.ServerHost))
            {
                var sb = new StringBuilder();

                sb.Append(_communicationOptions.ServerProtocol).Append(Uri.SchemeDelimiter).Append(_communicationOptions.ServerHost).Append(':').Append(_communicationOptions.ServerPort!.Value);

                return new Uri(sb.ToString());
            }

            return null;
        }

        /// <summary>
        /// Also stores the address string in the communication context. The port is formatted with
        /// the invariant culture, so no culture-specific digits or separators appear.
        /// </summary>
        private Uri UpdateHostUri(string protocol, string host, int? port)
        {
            _communicationContext.ServerHostName = $"{protocol}{Uri.SchemeDelimiter}{host}:{port!.Value.ToString(CultureInfo.InvariantCulture)}";

            return new Uri(_communicationContext.ServerHostName);
        }

        /// <summary>
        /// Marks the service stopped first so a waiting Reconnect sees it. When connected, it tells
        /// the server the networking server group closed and removes the handlers before stopping,
        /// so the stop cannot lead into Reconnect.
        /// </summary>
        public async Task Stop(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Stop");
            _stopped = true;

            // Nothing is sent or unsubscribed when not connected; a reconnect still waiting then
            // finds the service stopped.
            if (Connected)
            {
                await NotifyExited("NetworkingServer", cancellationToken);

                _connector.OnConnectionRefused -= OnConnectorConnectionRefused;
                _connector.OnDisconnected -= OnConnectorDisconnected;

                await _connector.Stop(cancellationToken);
            }
        }

        /// <summary>
        /// Sends Monitor Loaded, with up to three attempts in all. Only InvalidOperationException
        /// is retried: the first failure leaves 2 and waits MillisecondsDelay, the second leaves 1
        /// and waits, and the third leaves 0 and rethrows. Other exceptions, and cancellation
        /// during the wait, end it at once. It returns false only when not connected; otherwise it
        /// returns true or throws.
        /// </summary>
        public async Task<bool> NotifyLoaded(CancellationToken cancellationToken)
        {
            if (!_connector.IsConnected)
            {
                _logger.LogWarning("Trying to notify Loaded when connection was not established");
                return false;
            }

            var retries = 3;
            var success = false;
            while (!success)
            {
                try
                {
                    await _messageSenderService.Send(new Message<StatusData>
                    {
                        Type = "StatusChanged",
                        Data = new StatusData { Group = "Monitor", Name = "Loaded" }
                    }, cancellationToken);

                    success = true;
                }
                catch (InvalidOperationException ex)
                {
                    _logger.LogError(ex, "Could not notify Loaded");
                    retries--;
                    if (retries > 0)
                    {
                        _logger.LogError("Pending retries: {Retries}", retries);
                        await Task.Delay(MillisecondsDelay, cancellationToken);
                    }
                    else
                    {
                        _logger.LogError("No retries left");
                        throw;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Tears down in order. Subscribers are dropped first so no status event reaches them, then
        /// the server is told the networking server group closed. The connector handlers are
        /// removed so disposing it cannot start Reconnect, and the hub client and connector are
        /// disposed. Processes are then closed, and killed when CloseAll reports failure.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            _logger.LogInformation("Disposing...");

            OnConnectionStatusChanged = (sender, e) => { };

            await NotifyExited("NetworkingServer", CancellationToken.None);

            _connector.OnConnectionRefused -= OnConnectorConnectionRefused;
            _connector.OnDisconnected -= OnConnectorDisconnected;
            await _connector.TryToDisposeHubClient(true);
            await _connector.DisposeAsync();

            if (!_processService.CloseAll())
            {
                _processService.KillAll();
            }

            _logger.LogInformation("Disposed");
            GC.SuppressFinalize(this);
        }
    }
}
