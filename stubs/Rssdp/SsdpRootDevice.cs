// Stand-in for Rssdp (not served): a UPnP root device and its XML description document.
using System.Xml.Linq;

namespace Rssdp;

/// <summary>
/// Unlike Rssdp, whose devices also have a device class, a version, services, icons and embedded
/// devices, this stub fixes the full type at class "device" and version 1 and writes none of those
/// into the description document.
/// </summary>
public class SsdpRootDevice
{
    private static readonly XNamespace s_namespace = "urn:schemas-upnp-org:device-1-0";

    public string Uuid { get; set; } = Guid.NewGuid().ToString();

    public string DeviceTypeNamespace { get; set; } = "schemas-upnp-org";

    public string DeviceType { get; set; } = "Basic";

    public string FriendlyName { get; set; } = string.Empty;

    public string Manufacturer { get; set; } = string.Empty;

    public string ModelName { get; set; } = string.Empty;

    /// <summary>Where the description document is served.</summary>
    public Uri Location { get; set; } = null!;

    public Uri UrlBase { get; set; } = null!;

    /// <summary>The full device type, e.g. urn:schemas-upnp-org:device:Basic:1.</summary>
    internal string FullDeviceType => $"urn:{DeviceTypeNamespace}:device:{DeviceType}:1";

    internal string Udn => "uuid:" + Uuid;

    public string ToDescriptionDocument()
        => new XDocument(new XElement(s_namespace + "root",
            new XElement(s_namespace + "specVersion", new XElement(s_namespace + "major", 1), new XElement(s_namespace + "minor", 0)),
            new XElement(s_namespace + "URLBase", UrlBase?.ToString()),
            new XElement(s_namespace + "device",
                new XElement(s_namespace + "deviceType", FullDeviceType),
                new XElement(s_namespace + "friendlyName", FriendlyName),
                new XElement(s_namespace + "manufacturer", Manufacturer),
                new XElement(s_namespace + "modelName", ModelName),
                new XElement(s_namespace + "UDN", Udn)))).ToString();

    internal static SsdpRootDevice Parse(string descriptionDocument, Uri location)
    {
        var root = XDocument.Parse(descriptionDocument).Root!;
        var device = root.Element(s_namespace + "device")!;
        string? Value(XElement element, string name) => element.Element(s_namespace + name)?.Value;

        var typeParts = (Value(device, "deviceType") ?? string.Empty).Split(':');
        var urlBase = Value(root, "URLBase");
        return new SsdpRootDevice
        {
            Uuid = (Value(device, "UDN") ?? string.Empty).Replace("uuid:", string.Empty, StringComparison.Ordinal),
            DeviceTypeNamespace = typeParts.Length > 1 ? typeParts[1] : string.Empty,
            DeviceType = typeParts.Length > 3 ? typeParts[3] : string.Empty,
            FriendlyName = Value(device, "friendlyName") ?? string.Empty,
            Manufacturer = Value(device, "manufacturer") ?? string.Empty,
            ModelName = Value(device, "modelName") ?? string.Empty,
            Location = location,
            UrlBase = string.IsNullOrEmpty(urlBase) ? new Uri(location.GetLeftPart(UriPartial.Authority)) : new Uri(urlBase)
        };
    }
}
