using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Regions;
using Lorronix.Applications.Discovery;
using Lorronix.Communication.SignalR;
using Lorronix.Communication.SignalR.Events;
using Lorronix.Library.Core.Environments;
using Lorronix.Monitor.Library.Applications;
using Lorronix.Monitor.Library.Applications.Events;
using Lorronix.Monitor.Library.Communication;
using Lorronix.Monitor.Library.Communication.Events;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Library.Discover;
using Lorronix.Monitor.Library.Discover.Events;

namespace Lorronix.Monitor.Application.ViewModels;

/// <summary>
/// Represents the main view associated with the ContentView control.
/// </summary>
[ExcludeFromCodeCoverage]
public partial class ContentViewModel
    (IAutoDiscover autoDiscover, IApplicationDownloader applicationDownloader, ICommunicationService communicationService, SignalRConnector signalRConnector,
     IEnvironment environment, IEquipmentCommunicationHandler equipmentCommunicationHandler, IStringLocalizer stringLocalizer, ILogger<ContentViewModel> logger,
     IOptions<CommunicationOptions> communicationOptions) : ObservableObject, INavigationAware
{
    #region Properties

    /// <summary>
    /// Gets or sets the machine name.
    /// </summary>
    [ObservableProperty]
    private string? _machineName;

    /// <summary>
    /// Gets or sets the server port.
    /// </summary>
    [ObservableProperty]
    private int? _serverPort;

    /// <summary>
    /// Gets or sets the server host.
    /// </summary>
    [ObservableProperty]
    private string? _serverHost;

    /// <summary>
    /// Gets or sets a value indicating whether monitor is connected to server.
    /// </summary>
    [ObservableProperty]
    private bool _connected;

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    [ObservableProperty]
    private string? _status;

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    [ObservableProperty]
    private string? _message;

    #endregion

    #region Event handlers

    #region Scan event handlers

    /// <summary>
    /// On host scan started event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnScanStarted(object? sender, EventArgs e)
    {
        Message = stringLocalizer.GetString("Communication_HostSearchStarted");
    }

    /// <summary>
    /// On host scan error event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnScanError(object? sender, ScanErrorEventArgs e)
    {
        Message = stringLocalizer.GetString("Communication_NetworkError", e.SecondsRemaining);
    }

    /// <summary>
    /// On devices scan start finished event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnScanFinished(object? sender, ScanFinishedEventArgs e)
    {
        //Check for devices ready to connect, only if exactly 1 device is ready, use it as server.
        var devices = e.Devices.Where(w => w.Item2 && w.Item3).ToArray();
        // A server is chosen only when exactly one device is both found and ready; with zero or
        // several candidates the host and port are cleared so that none is picked at random.
        if (devices.Count() == 1)
        {
            // The array holds exactly one element here, so FirstOrDefault never returns the
            // default tuple.
            var device = devices.FirstOrDefault().Item1;
            ServerHost = FormatHost(device);
            ServerPort = device.Port;
        }
        else
        {
            ServerHost = default;
            ServerPort = default;
        }

        //Update scan result message
        UpdateScanResultMessage(e.Devices, communicationOptions.Value.AutodiscoverySpan!.Value);
    }

    /// <summary>
    /// On host scan waiting event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnScanWait(object? sender, ScanWaitEventArgs e)
    {
        UpdateScanResultMessage(e.Devices, e.SecondsRemaining);
    }

    /// <summary>
    /// Updates scan result message according to the devices.
    /// </summary>
    /// <param name="devices">Device list.</param>
    /// <param name="secondsRemaining">Seconds remaining for next scan.</param>
    private void UpdateScanResultMessage(IEnumerable<(DeviceResult, bool, bool)> devices, int secondsRemaining)
    {
        // The count covers every scanned host, ready or not, so a single host that is not ready
        // still takes the one-device path.
        switch (devices.Count())
        {
            case 0:
                //No devices found
                ProcessNoDevicesFound(secondsRemaining);
                break;
            case 1:
                //One device found
                ProcessOneDeviceFound(devices, secondsRemaining);
                break;
            default:
                //More than one device found
                ProcessMoreThanOneDeviceFound(devices, secondsRemaining);
                break;
        }
    }

    /// <summary>
    /// Sets message when no device has been found.
    /// </summary>
    /// <param name="secondsRemaining">Connection retry remaining seconds.</param>
    private void ProcessNoDevicesFound(int secondsRemaining)
    {
        var message = stringLocalizer.GetString("Communication_NoHostsFound", secondsRemaining);
        logger.LogInformation("{NoHostFoundMessage}", message);
        Message = message;
    }

    /// <summary>
    /// Sets message when only one device found.
    /// </summary>
    /// <param name="devices">Found devices.</param>
    /// <param name="secondsRemaining">Connection retry remaining seconds.</param>
    private void ProcessOneDeviceFound(IEnumerable<(DeviceResult, bool, bool)> devices, int secondsRemaining)
    {
        // The caller only comes here with exactly one element, so the default tuple is never used.
        var (hostResult, isFound, isReady) = devices.FirstOrDefault();
        if (isFound)
        {
            if (isReady)
            {
                // A single found and ready host is the success case, so any earlier scan message
                // is cleared.
                Message = string.Empty;
                return;
            }

            var message = stringLocalizer.GetString("Communication_HostEquipmentNotEnabled", FormatHost(hostResult), secondsRemaining);
            logger.LogInformation("{HostEquipmentNotEnabledMessage}", message);
            Message = message;
            return;
        }

        var notFoundMessage = stringLocalizer.GetString("Communication_HostEquipmentNotFound", FormatHost(hostResult), secondsRemaining);
        logger.LogInformation("{HostEquipmentNotFoundMessage}", notFoundMessage);
        Message = notFoundMessage;
    }

    /// <summary>
    /// Sets message when more than one host is found.
    /// </summary>
    /// <param name="devices">Found devices.</param>
    /// <param name="secondsRemaining">Connection retry remaining seconds.</param>
    private void ProcessMoreThanOneDeviceFound(IEnumerable<(DeviceResult, bool, bool)> devices, int secondsRemaining)
    {
        //No equipment found on any host
        if (devices.All(e => !e.Item2))
        {
            // Every device fails the !Item2 test in this branch, so this is the full list of
            // hosts.
            var hostsFound = devices.Where(e => !e.Item2).ToArray();
            var message = stringLocalizer.GetString("Communication_MultipleHostsNotFound", string.Join(", ", hostsFound.Select(e => FormatHost(e.Item1)).ToArray()), secondsRemaining);
            logger.LogInformation("{MultipleHostsNotFoundMessage}", message);
            Message = message;
        }
        else if (devices.Any(e => e.Item2 && !e.Item3))
        {
            //Equipment found but not enabled
            var hostsFound = devices.Where(e => e.Item2 && !e.Item3).ToArray();
            // With a single host found but not enabled, the single-host wording is reused instead
            // of the multiple-host message.
            if (hostsFound.Length > 1)
            {
                var message = stringLocalizer.GetString("Communication_MultipleHostsFound", string.Join(", ", hostsFound.Select(e => FormatHost(e.Item1)).ToArray()), secondsRemaining);
                logger.LogInformation("{MultipleHostsFoundMessage}", message);
                Message = message;
            }
            else
            {
                var message = stringLocalizer.GetString("Communication_HostEquipmentNotEnabled", FormatHost(hostsFound.First().Item1), secondsRemaining);
                logger.LogInformation("{HostEquipmentNotEnabledMessage}", message);
                Message = message;
            }
        }
        else if (devices.Count(e => e.Item2 && e.Item3) > 1)
        {
            //More than one host
            var hostsFound = devices.Where(e => e.Item2 && e.Item3).ToArray();
            var message = stringLocalizer.GetString("Communication_MultipleHostsEnabledFound", string.Join(", ", hostsFound.Select(e => FormatHost(e.Item1)).ToArray()), secondsRemaining);
            logger.LogInformation("{MultipleHostsEnabledFoundMessage}", message);
            Message = message;
        }
    }

    /// <summary>
    /// Gets a host string.
    /// </summary>
    /// <param name="deviceResult">Device result.</param>
    /// <returns>Host string.</returns>
    private static string FormatHost(DeviceResult deviceResult)
    {
        return $"{deviceResult.MachineName} ({deviceResult.Host}:{deviceResult.Port?.ToString(CultureInfo.InvariantCulture)})";
    }

    #endregion

    #region Connection event handlers

    /// <summary>
    /// On connection status changed event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnConnectionStatusChanged(object? sender, ConnectionStatusChangedEventArgs e)
    {
        //Refresh connected properties
        Connected = e.Connected;

        //Check if connection is refused
        if (e.ConnectionRefused)
        {
            // On a refused connection, Message and Status are left alone, so the refusal reason
            // set by OnConnectionRefused stays visible and the status is not logged.
            return;
        }

        //Process connected event
        if (Connected)
        {
            //Clear connection message
            Message = string.Empty;

            //Connected!
            Status = stringLocalizer.GetString("Communication_Connected");
        }
        else
        {
            //Display connection lost message
            Message = stringLocalizer.GetString("Communication_ConnectionClosed", communicationOptions.Value.InitialReconnectDelay.Value);

            //Disconnected...
            Status = stringLocalizer.GetString("Communication_Disconnected");
        }

        logger.LogInformation("OnConnectionStatusChanged: {Status}", Status);
    }

    /// <summary>
    /// On first connection event handler. It clears the connection errors.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnFirstConnection(object? sender, ConnectionStatusChangedEventArgs e)
    {
        logger.LogInformation("OnFirstConnection");

        //Check if connected
        if (!e.Connected)
        {
            return;
        }

        //On connection we clear the connection errors; the communication service itself notifies
        //Loaded on every connection
        Message = string.Empty;
        (sender as ICommunicationService)!.OnConnectionStatusChanged -= OnFirstConnection;
    }

    /// <summary>
    /// On SignalR disconnected event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnDisconnected(object? sender, DisconnectedEventArgs e)
    {
        logger.LogInformation("OnDisconnected");
        if (e.Exception != null)
        {
            // A disconnect caused by an exception is shown as a failure; a clean close is shown as
            // closed. Both show the initial reconnect delay, which must be configured or .Value
            // throws.
            Message = stringLocalizer.GetString("Communication_ConnectionFailed", communicationOptions.Value.InitialReconnectDelay.Value);
        }
        else
        {
            Message = stringLocalizer.GetString("Communication_ConnectionClosed", communicationOptions.Value.InitialReconnectDelay.Value);
        }
    }

    /// <summary>
    /// On SignalR connection refused event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnConnectionRefused(object? sender, ConnectionRefusedEventArgs e)
    {
        Status = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", stringLocalizer.GetString("Communication_ConnectionRefused"), e.Reason);
    }

    #endregion

    #region Downloader event handlers

    /// <summary>
    /// On application download start event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnApplicationDownloadStarted(object? sender, ApplicationDownloadEventArgs e)
    {
        // A new download starts its displayed progress at 0.
        Message = stringLocalizer.GetString("Application_ApplicationDownloading", e.Identifier, 0);
    }

    /// <summary>
    /// On application download progress changed event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnApplicationDownloadProgressChanged(object? sender, ApplicationDownloadChangedEventArgs e)
    {
        // Progress is rounded to the nearest whole number for display, using banker's rounding on
        // halves, so 12.5 becomes 12 and 13.5 becomes 14.
        Message = stringLocalizer.GetString("Application_ApplicationDownloading", e.Identifier, Convert.ToInt32(e.Progress));
    }

    /// <summary>
    /// On application download completed event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnApplicationDownloadCompleted(object? sender, ApplicationDownloadEventArgs e)
    {
        Message = string.Empty;
    }

    /// <summary>
    /// On application extraction started event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnApplicationExtractionStarted(object? sender, ApplicationExtractEventArgs e)
    {
        Message = stringLocalizer.GetString("Application_ApplicationExtracting", e.Identifier);
    }

    /// <summary>
    /// On application extraction completed event handler.
    /// </summary>
    /// <param name="sender">Object instance that fires the event.</param>
    /// <param name="e">Event data.</param>
    private void OnApplicationExtractionCompleted(object? sender, ApplicationExtractEventArgs e)
    {
        // Clearing the message after extraction leaves the screen free for the next connection or
        // scan message.
        Message = string.Empty;
    }

    #endregion

    #endregion

    #region INavigationAware interface

    /// <summary>
    /// On navigate to event handler.
    /// </summary>
    /// <param name="navigationContext">Navigation arguments.</param>
    /// <returns>Always true.</returns>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // The same view model instance is reused for every navigation to this view.
        return true;
    }

    /// <summary>
    /// On navigate from event handler.
    /// </summary>
    /// <param name="navigationContext">Navigation arguments.</param>
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        //Clear initial state
        ServerHost = default;
        // Message is not reset here, so the last message is still shown if the view is navigated
        // to again.
        ServerPort = default;
        MachineName = default;
        Status = default;

        // Every handler added in OnNavigatedTo is removed here, so the long-lived services hold no
        // reference to this view model and no handler runs twice after navigating back.
        autoDiscover.OnScanStarted -= OnScanStarted;
        autoDiscover.OnScanError -= OnScanError;
        autoDiscover.OnScanFinished -= OnScanFinished;
        autoDiscover.OnScanWait -= OnScanWait;

        //Download events
        applicationDownloader.OnDownloadStarted -= OnApplicationDownloadStarted;
        applicationDownloader.OnDownloadProgressChanged -= OnApplicationDownloadProgressChanged;
        applicationDownloader.OnDownloadCompleted -= OnApplicationDownloadCompleted;
        applicationDownloader.OnExtractionStarted -= OnApplicationExtractionStarted;
        applicationDownloader.OnExtractionCompleted -= OnApplicationExtractionCompleted;

        // The equipment handler raises the same kind of scan events as auto discovery and shares
        // the same handlers, so either source drives the scan message and the chosen server.
        equipmentCommunicationHandler.OnScanStarted -= OnScanStarted;
        equipmentCommunicationHandler.OnScanError -= OnScanError;
        equipmentCommunicationHandler.OnScanFinished -= OnScanFinished;
        equipmentCommunicationHandler.OnScanWait -= OnScanWait;

        //Remove connection events
        communicationService.OnConnectionStatusChanged -= OnConnectionStatusChanged;
        // OnFirstConnection is still subscribed when no connection was made since navigation.
        communicationService.OnConnectionStatusChanged -= OnFirstConnection;

        signalRConnector.OnDisconnected -= OnDisconnected;
        signalRConnector.OnConnectionRefused -= OnConnectionRefused;
    }

    /// <summary>
    /// On navigated to event handler.
    /// </summary>
    /// <param name="navigationContext">Navigation arguments.</param>
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        //Set initial state
        ServerHost = communicationOptions.Value.ServerHost;
        // The configured port is used only when a host is configured; with no host the port stays
        // null, and a set host with a null ServerPort option throws on .Value.
        ServerPort = string.IsNullOrEmpty(ServerHost) ? default(int?) : communicationOptions.Value.ServerPort!.Value;
        MachineName = environment.MachineName;
        Status = stringLocalizer.GetString("Communication_Disconnected");

        //Scanning events
        autoDiscover.OnScanStarted += OnScanStarted;
        autoDiscover.OnScanError += OnScanError;
        autoDiscover.OnScanFinished += OnScanFinished;
        autoDiscover.OnScanWait += OnScanWait;

        //Download events
        applicationDownloader.OnDownloadStarted += OnApplicationDownloadStarted;
        applicationDownloader.OnDownloadProgressChanged += OnApplicationDownloadProgressChanged;
        applicationDownloader.OnDownloadCompleted += OnApplicationDownloadCompleted;
        applicationDownloader.OnExtractionStarted += OnApplicationExtractionStarted;
        applicationDownloader.OnExtractionCompleted += OnApplicationExtractionCompleted;

        //Communication events
        equipmentCommunicationHandler.OnScanStarted += OnScanStarted;
        equipmentCommunicationHandler.OnScanError += OnScanError;
        equipmentCommunicationHandler.OnScanFinished += OnScanFinished;
        equipmentCommunicationHandler.OnScanWait += OnScanWait;

        //Connection events
        communicationService.OnConnectionStatusChanged += OnConnectionStatusChanged;
        // OnFirstConnection is subscribed beside OnConnectionStatusChanged, so the first
        // successful connection after navigation clears the message and unsubscribes itself.
        communicationService.OnConnectionStatusChanged += OnFirstConnection;

        signalRConnector.OnDisconnected += OnDisconnected;
        signalRConnector.OnConnectionRefused += OnConnectionRefused;
    }

    #endregion
}
