/*
 * Contract for announcing devices over SSDP and producing their description documents.
 */
using Rssdp.Infrastructure;

namespace Lorronix.Library.Discovery;

public interface IDevicePublisher : IDisposable
{
    void Initialize(string? ipAddress);
    void Publish(string deviceTypeNamespace, string deviceType, string deviceName, Uri descriptionAddress, Uri hostAddress);
    string ToDescriptionDocument();
    string ToDescriptionDocument(int deviceIndex);
}
