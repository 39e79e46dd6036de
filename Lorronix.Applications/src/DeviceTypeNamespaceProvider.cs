/*
 * Builds a device-type namespace by joining a prefix, the host environment name when not in
 * production, and a suffix with underscores, so each non-production environment gets its own
 * namespace.
 */
using System.Text;
using Microsoft.Extensions.Hosting;
using Lorronix.Applications.Discovery;

namespace Lorronix.Applications;

internal sealed class DeviceTypeNamespaceProvider : IDeviceTypeNamespaceProvider
{
    private readonly IHostEnvironment _hostEnvironment;

    public DeviceTypeNamespaceProvider(IHostEnvironment hostEnvironment)
    {
        _hostEnvironment = hostEnvironment;
    }

    public string GetDeviceTypeNamespace(string deviceTypeNamespacePrefix, string deviceTypeNamespaceSuffix)
    {
        var stringBuilder = new StringBuilder();

        stringBuilder.Append(deviceTypeNamespacePrefix);

        // Example: prefix "pfx" and suffix "sfx" give "pfx_Development_sfx" in Development and
        // "pfx_sfx" in Production.
        if (!_hostEnvironment.IsProduction())
        {
            stringBuilder.Append('_').Append(_hostEnvironment.EnvironmentName);
        }

        stringBuilder.Append('_').Append(deviceTypeNamespaceSuffix);

        return stringBuilder.ToString();
    }
}
