/*
 * Searches for a server for this equipment by running an SSDP search from each suitable local IP
 * address. It asks every found device whether it is equipment and a server, then returns the host
 * and port of the first device that is both. SearchServer keeps calling DiscoverSuitableServers
 * until a match appears, waiting AutodiscoverySpan between rounds and raising scan events so
 * listeners can follow progress. When more than one device qualifies, each one is sent an
 * EquipmentMultipleServerEnabled notification. Socket errors and other errors are logged, reported
 * through OnScanError after a wait, and the search restarts; cancellation ends it.
 */
using System.Net.Http;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Discovery;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Core.Utilities;
using Lorronix.Monitor.Library.Communication;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Library.Discover.Events;
using Lorronix.Monitor.Library.Serialization;
using Lorronix.Library.Serialization.Json;
using IServiceProvider = System.IServiceProvider;
using IDeviceLocator =  Lorronix.Applications.Discovery.IDeviceLocator;

namespace Lorronix.Monitor.Library.Discover;


internal sealed class AutoDiscover : IAutoDiscover
{
  private readonly IDeviceIpAddressService _deviceIpAddressService;
  private readonly IDeviceLocator _deviceLocator;
  private readonly IDeviceTypeNamespaceProvider _deviceTypeNamespaceProvider;
  private readonly IEnvironment _environment;
  private readonly IEquipmentCommunicationHandler _equipmentCommunicationHandler;
  private readonly ILogger<AutoDiscover> _logger;
  private readonly IServiceProvider _serviceProvider;
  private readonly ISystemTextJsonSerializer _systemTextJsonSerializer;
  private readonly IVersionProvider _versionProvider;
  private readonly CommunicationOptions _communicationOptions;

  /// <summary>
  /// Step in milliseconds handed to EventCaller.Call together with AutodiscoverySpan; the internal
  /// setter lets code in this assembly change the pace of the waits.
  /// </summary>
  internal int MillisecondsDelay { get; set; } = 1000;
  
  /// <summary>
  /// Each event starts as an empty delegate, so it can be raised without a null check.
  /// </summary>
  public event EventHandler OnScanStarted = delegate {};
  public event EventHandler<ScanErrorEventArgs> OnScanError = delegate {};
  public event EventHandler<ScanFinishedEventArgs> OnScanFinished = delegate {};
  public event EventHandler<ScanWaitEventArgs> OnScanWait = delegate {};

  public AutoDiscover(
    IDeviceIpAddressService deviceIpAddressService, 
    IDeviceLocator deviceLocator, 
    IDeviceTypeNamespaceProvider deviceTypeNamespaceProvider, 
    IEnvironment environment, 
    IEquipmentCommunicationHandler equipmentCommunicationHandler, 
    ILogger<AutoDiscover> logger, 
    IOptions<Monitor.Library.Configuration.CommunicationOptions> communicationOptionsAccessor, 
    IServiceProvider serviceProvider, 
    ISystemTextJsonSerializer systemTextJsonSerializer,
    IVersionProvider versionProvider)
  {
    _deviceIpAddressService = deviceIpAddressService;
    _deviceTypeNamespaceProvider = deviceTypeNamespaceProvider;
    _deviceLocator = deviceLocator;
    _environment = environment;
    _equipmentCommunicationHandler = equipmentCommunicationHandler;
    _logger = logger;
    _serviceProvider = serviceProvider;
    _systemTextJsonSerializer = systemTextJsonSerializer;
    _versionProvider = versionProvider;
    _communicationOptions = communicationOptionsAccessor.Value;
  }

  /// <summary>
  /// One list of (device, isEquipment, isServer) entries is kept across rounds and passed to the
  /// events. For example, a round where two devices are both equipment and server returns the first
  /// one and notifies both.
  /// </summary>
  public async Task<(string, int)> SearchServer(CancellationToken cancellationToken)
  {
    try
    {
      List<(Lorronix.Applications.Discovery.DeviceResult, bool, bool)> deviceEquipmentMap = new();
      (string, int)? foundServerInfo = default;
      while (foundServerInfo is null)
      {
        cancellationToken.ThrowIfCancellationRequested();
        
        foundServerInfo = await DiscoverSuitableServers(deviceEquipmentMap, cancellationToken);
        // Notifications are sent only once a server has been found and more than one device
        // qualifies; a single match sends none.
        if (foundServerInfo is not null && MultipleServersDiscovered(deviceEquipmentMap))
        {
          await SendMultipleServerEnabledNotifications(deviceEquipmentMap.Where(e => e.Item2 && e.Item3).Select(e => e.Item1).ToArray(), cancellationToken);
        }
        OnScanFinished(this, new ScanFinishedEventArgs(deviceEquipmentMap));
        if (foundServerInfo is null)
        {
          await EventCaller.Call(_communicationOptions.AutodiscoverySpan!.Value, MillisecondsDelay,
            remainingSeconds => OnScanWait(this, new ScanWaitEventArgs(deviceEquipmentMap, remainingSeconds)), cancellationToken);
          // The list is cleared only after OnScanFinished and the wait, so listeners see each
          // failed round's devices before the next round starts.
          deviceEquipmentMap.Clear();
        }
      }

      return foundServerInfo.Value;
    }
    catch (System.Net.Sockets.SocketException socketException)
    {
      // After the error wait, SearchServer is called again with a fresh list, so the search
      // restarts from the first local address.
      _logger.LogError(socketException, "SSDP socket error");
      await EventCaller.Call(_communicationOptions.AutodiscoverySpan!.Value, MillisecondsDelay, 
        remainingSeconds => OnScanError(this, new ScanErrorEventArgs(remainingSeconds)), cancellationToken);
      return await SearchServer(cancellationToken);
    }
    catch (Exception exception) when (exception is not OperationCanceledException)
    {
      // OperationCanceledException is excluded by the filter, so cancellation reaches the caller
      // instead of restarting the search.
      _logger.LogError(exception, "Unhandled error");
      await EventCaller.Call(_communicationOptions.AutodiscoverySpan!.Value, MillisecondsDelay, 
        remainingSeconds => OnScanError(this, new ScanErrorEventArgs(remainingSeconds)), cancellationToken);
      return await SearchServer(cancellationToken);
    }
  }
  

  /// <summary>
  /// Builds one message listing every qualifying server, with this machine's name as the
  /// identifier, serializes it once and posts the same string to each server. An
  /// HttpRequestException from one device is logged and does not stop the sends to the rest.
  /// </summary>
  internal async Task<bool> SendMultipleServerEnabledNotifications(IEnumerable<DeviceResult> devices, CancellationToken cancellationToken)
  {
  
    Message<EquipmentMultipleServerEnabledNotificationData> notificationMessage = new() 
    {
      Type = "EquipmentMultipleServerEnabled",
      Data = new EquipmentMultipleServerEnabledNotificationData
      {
        EquipmentIdentifier = _environment.MachineName,
        Servers = devices.Select(e => new EquipmentMultipleServerEnabledNotificationData.ServerItem
        {
          Host = e.Host,
          Port = e.Port,
          MachineName = e.MachineName
        }).ToArray()
      }
    };
    var notificationMessageStr = _systemTextJsonSerializer.Serialize(notificationMessage, MonitorJsonSerializerContext.Default.MessageEquipmentMultipleServerEnabledNotificationData);
    bool result = true;
    foreach(DeviceResult device in devices)
    {
      try
      {
        result = await SendNotification(device, notificationMessageStr, cancellationToken);
      }
      catch (HttpRequestException httpRequestException)
      {
        _logger.LogError(httpRequestException, "Send notification request failed");
        result = false;
      }
    }

    return result;
  }

  internal async Task<bool> SendNotification(DeviceResult device, string data, CancellationToken cancellationToken)
  {
    try
    {
      var sb = new StringBuilder();
      sb.Append(_communicationOptions.ServerProtocol);
      sb.Append(Uri.SchemeDelimiter);
      sb.Append(device.Host);
      sb.Append(':');
      sb.Append(device.Port);
      var serverAddress = sb.ToString();
      
      var notificationClient = _serviceProvider.GetRequiredService<INotificationsClient>();
      // SetUri must come before HandleAsync so that the post goes to this device rather than to
      // whatever address the client held before.
      notificationClient.SetUri(new Uri(serverAddress));
      await notificationClient.HandleAsync(data, cancellationToken);
      
      return true;
    }
    catch (ApiException apiException)
    {
      _logger.LogError(apiException,
        "Request failed: [Status -> {StatusCode}] [Reason -> {Response}]", apiException.StatusCode,
        apiException.Response);
      return false;
    }
  }
  
  /// <summary>
  /// True only when at least two entries are both equipment and server.
  /// </summary>
  private static bool MultipleServersDiscovered(ICollection<(DeviceResult, bool, bool)> deviceEquipmentMap) => deviceEquipmentMap.Count(e => e.Item2 && e.Item3) > 1;
  
  /// <summary>
  /// Tries each local IP address in turn, and results from every address tried collect in the
  /// caller's list. It stops at the first address that yields a device which is both equipment and
  /// server, records that address with SetLocalIpAddress, and returns that device's host and port.
  /// If no address yields one, it returns null.
  /// </summary>
  internal async Task<(string, int)?> DiscoverSuitableServers(ICollection<(DeviceResult, bool, bool)> deviceEquipmentMap, CancellationToken cancellationToken)
  {
    (string, int)? foundServerInfo = default;
    foreach (var localIp in _deviceIpAddressService.FindSuitableIpAddresses())
    {
      // The namespace is rebuilt for each address from the configured namespace and the major
      // short version.
      var deviceTypeNamespace = _deviceTypeNamespaceProvider.GetDeviceTypeNamespaceWithMajorBaseShortVersion(_communicationOptions.AutodiscoveryDeviceTypeNamespace!, _versionProvider);
      _logger.LogInformation("SSDP Searching in: [IP = {LocalIp}] [DeviceTypeNamespace = {DeviceTypeNamespace}] [DeviceType = {DeviceType}]",
        localIp, deviceTypeNamespace, _communicationOptions.AutodiscoveryDeviceType);
      OnScanStarted(this, EventArgs.Empty);
      
      var resolvedDevices = await _deviceLocator.Search(deviceTypeNamespace, _communicationOptions.AutodiscoveryDeviceType!, localIp, cancellationToken);
      foreach (var resolvedDevice in resolvedDevices)
      {
        try
        {
          // Host and Port are dereferenced with null-forgiving operators; a device whose equipment
          // query throws HttpRequestException is logged and left out of the list.
          var (isEquipment, isServer) = await _equipmentCommunicationHandler.GetEquipment(resolvedDevice.Host!, resolvedDevice.Port!.Value, cancellationToken);
          deviceEquipmentMap.Add((resolvedDevice, isEquipment, isServer));
        }
        catch (HttpRequestException httpRequestException)
        {
          _logger.LogError(httpRequestException, "Equipment info request failed");
        }
      }
      _logger.LogInformation("SSDP Completed: {Devices}", deviceEquipmentMap.Select(e => e.Item1));

      if (deviceEquipmentMap.Any(e => e.Item2 && e.Item3))
      {
        // FirstOrDefault cannot miss here, because the Any check above already found a matching
        // entry.
        var device = deviceEquipmentMap.FirstOrDefault(e => e.Item2 && e.Item3).Item1;
        foundServerInfo = (device.Host!, device.Port!.Value);
        _deviceIpAddressService.SetLocalIpAddress(localIp);
        break;
      }
    }

    return foundServerInfo;
  }
}
