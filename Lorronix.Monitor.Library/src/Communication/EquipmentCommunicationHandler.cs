/*
 * Waits until the server at a known host reports this machine's equipment as found and enabled.
 * CheckEquipmentStatus repeats GetEquipment, which authenticates and asks the equipments client
 * for the equipment by the environment's machine name. Between attempts it counts down
 * AutodiscoverySpan seconds through EventCaller. The four scan events let listeners follow each
 * attempt, its single result and the countdown, or an unexpected error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Discovery;
using Lorronix.Library.Core.Environments;
using Lorronix.Monitor.Library.CommandLine;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Library.Discover.Events;

namespace Lorronix.Monitor.Library.Communication
{
    internal sealed class EquipmentCommunicationHandler : IEquipmentCommunicationHandler
    {
        private readonly IAuthenticationCommunicationHandler _authenticationCommunicationHandler;
        private readonly IEnvironment _environment;
        private readonly ILogger<EquipmentCommunicationHandler> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly CommunicationOptions _communicationOptions;
        private readonly MonitorCommandLineOptions _commandLineOptions;

        /// <summary>
        /// Each event starts with an empty handler, so raising one needs no subscriber.
        /// </summary>
        public event EventHandler OnScanStarted = (sender, e) => { };

        public event EventHandler<ScanErrorEventArgs> OnScanError = (sender, e) => { };

        public event EventHandler<ScanFinishedEventArgs> OnScanFinished = (sender, e) => { };

        public event EventHandler<ScanWaitEventArgs> OnScanWait = (sender, e) => { };

        public EquipmentCommunicationHandler(IAuthenticationCommunicationHandler authenticationCommunicationHandler, IEnvironment environment, ILogger<EquipmentCommunicationHandler> logger,
            IOptions<CommunicationOptions> communicationOptionsAccessor, IOptions<MonitorCommandLineOptions> commandLineOptionsAccessor, IServiceProvider serviceProvider)
        {
            _authenticationCommunicationHandler = authenticationCommunicationHandler;
            _environment = environment;
            _logger = logger;
            _serviceProvider = serviceProvider;

            _commandLineOptions = commandLineOptionsAccessor.Value;
            _communicationOptions = communicationOptionsAccessor.Value;
        }

        /// <summary>
        /// Returns once the equipment is both found and enabled. Cancellation ends it with an
        /// exception; other errors from an attempt are logged and retried.
        /// </summary>
        public async Task CheckEquipmentStatus(string host, int port, CancellationToken cancellationToken)
        {
            try
            {
                // The device result is built once and reported in every scan; the flags stay false
                // until the first attempt.
                var deviceResult = new DeviceResult(host, port, _commandLineOptions.ServerMachineName);

                var isFound = false;
                var isEnabled = false;

                var searching = true;

                while (searching)
                {
                    OnScanStarted?.Invoke(this, EventArgs.Empty);

                    (isFound, isEnabled) = await GetEquipment(host, port, cancellationToken);

                    var results = new List<(DeviceResult, bool, bool)> { (deviceResult, isFound, isEnabled) };
                    OnScanFinished?.Invoke(this, new ScanFinishedEventArgs(results));

                    // Not found or disabled starts a countdown: with AutodiscoverySpan 5, ScanWait
                    // fires with 4, 3, 2, 1 and 0 remaining, one second apart, before the next
                    // attempt.
                    if (!isFound || !isEnabled)
                    {
                        await EventCaller.Call(_communicationOptions.AutodiscoverySpan!.Value, 1000, remainingSeconds =>
                        {
                            OnScanWait?.Invoke(this, new ScanWaitEventArgs(results, remainingSeconds));
                        }, cancellationToken);
                    }
                    else
                    {
                        searching = false;
                    }
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // Errors other than cancellation are logged and counted down through ScanError
                // like the wait above. The whole check then starts again by calling itself, and
                // the retry is awaited inside this catch.
                _logger.LogError(ex, "Unhandled error");

                await EventCaller.Call(_communicationOptions.AutodiscoverySpan!.Value, 1000, remainingSeconds =>
                {
                    OnScanError?.Invoke(this, new ScanErrorEventArgs(remainingSeconds));
                }, cancellationToken);
                await CheckEquipmentStatus(host, port, cancellationToken);
            }
        }

        /// <summary>
        /// Returns (found, enabled): (true, IsEnabled) when the lookup succeeds, and (false, false)
        /// when the call fails with ApiException. Other exceptions propagate to
        /// CheckEquipmentStatus, which retries.
        /// </summary>
        public async Task<(bool, bool)> GetEquipment(string resolvedHost, int resolvedPort, CancellationToken cancellationToken)
        {
            try
            {
                var sb = new StringBuilder();

                sb.Append(_communicationOptions.ServerProtocol).Append(Uri.SchemeDelimiter).Append(resolvedHost).Append(':').Append(resolvedPort);
                var host = sb.ToString();

                await _authenticationCommunicationHandler.Auth(host, cancellationToken);

                // The client is resolved on each call and pointed at this host before the lookup.
                var equipmentsClient = _serviceProvider.GetRequiredService<IEquipmentsClient>();
                equipmentsClient.SetUri(new Uri(host));
                var discoveredEquipment = await equipmentsClient.GetEquipmentAsync(_environment.MachineName, cancellationToken);

                return (true, discoveredEquipment.IsEnabled);
            }
            catch (ApiException ex)
            {
                _logger.LogError(ex, "Request failed: [Status -> {StatusCode}] [Reason -> {Response}]", ex.StatusCode, ex.Response);
            }

            return (false, false);
        }
    }
}
