/*
 * Wraps an SSDP publisher that announces root devices and renders their description documents.
 * Initialize must run before Publish or ToDescriptionDocument, because both dereference the
 * publisher without a null check. Each Publish adds a new device with a fresh random UUID. The
 * device name fills the friendly, manufacturer and model names.
 */
using Rssdp;
using Rssdp.Infrastructure;

namespace Lorronix.Library.Discovery;

internal class DevicePublisher : IDevicePublisher
{
    private SsdpDevicePublisher? _publisher;

    public void Initialize(string? ipAddress)
    {
        _publisher = new SsdpDevicePublisher(new SsdpCommunicationsServer(new SocketFactory(ipAddress)));
    }

    /// <summary>
    /// Takes a caller-built publisher in place of one built from an address. Dispose on this class
    /// then disposes it.
    /// </summary>
    public void Initialize(SsdpDevicePublisher publisher)
    {
        _publisher = publisher;
    }

    public void Publish(string deviceTypeNamespace, string deviceType, string deviceName, Uri descriptionAddress, Uri hostAddress)
    {
        string uuid = Guid.NewGuid().ToString();
        Publish(uuid, deviceTypeNamespace, deviceType, deviceName, descriptionAddress, hostAddress);
    }

    private void Publish(string uuid, string deviceTypeNamespace, string deviceType, string deviceName, Uri descriptionAddress, Uri hostAddress)
    {
        SsdpRootDevice device = new()
        {
            Uuid = uuid,
            DeviceTypeNamespace = deviceTypeNamespace,
            DeviceType = deviceType,
            FriendlyName = deviceName,
            Manufacturer = deviceName,
            ModelName = deviceName,
            Location = descriptionAddress,
            UrlBase = hostAddress
        };
        _publisher!.AddDevice(device);
    }

    public string ToDescriptionDocument() => ToDescriptionDocument(0);

    public string ToDescriptionDocument(int deviceIndex)
    {
        // Devices are read in the publisher's order. An index past the end makes First throw
        // InvalidOperationException.
        SsdpRootDevice device = _publisher!.Devices.Skip(deviceIndex).Take(1).First();
        return device.ToDescriptionDocument();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing) _publisher?.Dispose();
    }
}
