/*
 * Publishes a device with its description and host addresses after initializing on an IP address,
 * and renders description documents either for all devices or for one device index.
 */
namespace Lorronix.Applications.Discovery;

public interface IDevicePublisher : IDisposable
{
    void Initialize(string ipAddress);

    void Publish(string deviceTypeNamespace, string deviceType, string deviceName, Uri descriptionAddress, Uri hostAddress);

    string ToDescriptionDocument();

    string ToDescriptionDocument(int deviceIndex);
}
