/*
 * Advertises devices over SSDP through a publisher that one of the Initialize overloads must set
 * before Publish or ToDescriptionDocument is called. Initialize(string) builds a publisher whose
 * sockets are bound to the given local IP address. The other overload takes a publisher that is
 * already built. Each Publish call registers a new root device under a fresh random UUID, and
 * disposing this object disposes the publisher.
 */
using Rssdp;
using Rssdp.Infrastructure;

namespace Lorronix.Applications.Discovery;

internal class DevicePublisher : IDevicePublisher
{
    private ISsdpDevicePublisher? _publisher;
    private readonly ISsdpDevicePublisherFactory _ssdpDevicePublisherFactory;

    public DevicePublisher(
        ISsdpDevicePublisherFactory ssdpDevicePublisherFactory)
    {
        _ssdpDevicePublisherFactory = ssdpDevicePublisherFactory;
    }

    public void Initialize(string ipAddress)
    {
        _publisher = _ssdpDevicePublisherFactory.Create(
            new SsdpCommunicationsServer(
                new SocketFactory(ipAddress)));
    }

    public void Initialize(ISsdpDevicePublisher publisher)
    {
        _publisher = publisher;
    }

    public void Publish(
        string deviceTypeNamespace,
        string deviceType,
        string deviceName,
        Uri descriptionAddress,
        Uri hostAddress)
    {
        Publish(
            Guid.NewGuid().ToString(),
            deviceTypeNamespace,
            deviceType,
            deviceName,
            descriptionAddress,
            hostAddress);
    }

    private void Publish(
        string uuid,
        string deviceTypeNamespace,
        string deviceType,
        string deviceName,
        Uri descriptionAddress,
        Uri hostAddress)
    {
        // The device name is reused as friendly name, manufacturer and model name. Location points
        // at the description document and UrlBase at the host.
        SsdpRootDevice device = new()
        {
            Uuid = uuid,
            DeviceTypeNamespace = deviceTypeNamespace,
            DeviceType = deviceType,
            FriendlyName = deviceName,
            Manufacturer = deviceName,
            ModelName = deviceName,
            Location = descriptionAddress,
            UrlBase = hostAddress,
        };

        _publisher.AddDevice(device);
    }

    public string ToDescriptionDocument()
    {
        return ToDescriptionDocument(0);
    }

    /// <summary>
    /// The index is zero-based over the publisher's devices in enumeration order. A negative index
    /// skips nothing and acts like 0. An index at or past the count makes First throw
    /// InvalidOperationException.
    /// </summary>
    public string ToDescriptionDocument(
        int deviceIndex)
    {
        return _publisher.Devices
            .Skip(deviceIndex)
            .Take(1)
            .First()
            .ToDescriptionDocument();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the publisher is held, so nothing is released when disposing is false.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _publisher?.Dispose();
        }
    }
}
