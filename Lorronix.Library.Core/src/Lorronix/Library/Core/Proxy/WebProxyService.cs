/*
 * Builds a WebProxy from the Proxy part of the communication configuration and hands it to a
 * client through the setter callback. GetCustomProxy reads the options on every call and returns
 * null when no Uri is configured. In that case TryToSetupProxy returns at once. Otherwise it
 * passes the proxy to the setter and logs its address with the client name.
 */
using System.Net;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Communication;

namespace Lorronix.Library.Core.Proxy;

/// <summary>Applies the proxy of the "Communication:Proxy" configuration; without a proxy Uri the client's proxy is left alone.</summary>
public class WebProxyService(IOptions<CommunicationConfiguration> communicationConfigurationAccessor, ILogger<WebProxyService> logger) : IWebProxyService
{
    public void TryToSetupProxy(string clientName, Action<IWebProxy> proxySetterCallback, Func<IWebProxy> proxyGetterCallback)
    {
        var customProxy = GetCustomProxy();
        if (customProxy is null)
        {
            return;
        }

        proxySetterCallback(customProxy);
        logger.LogInformation("Proxy {Proxy} set for client {ClientName}", customProxy.Address, clientName);
    }

    public WebProxy GetCustomProxy()
    {
        var proxyConfiguration = communicationConfigurationAccessor.Value.Proxy;
        // A missing Proxy section and a section without a Uri both end here.
        if (proxyConfiguration?.Uri is null)
        {
            return null!;
        }

        // A null Bypass becomes an empty list, so nothing bypasses the proxy except local
        // addresses when BypassProxyOnLocal is set.
        var webProxy = new WebProxy(proxyConfiguration.Uri, proxyConfiguration.BypassProxyOnLocal, proxyConfiguration.Bypass ?? []);
        // Credentials are set only when configured; otherwise the proxy has none of its own.
        if (proxyConfiguration.Credentials is { } credentials)
        {
            webProxy.Credentials = new NetworkCredential(credentials.UserName, credentials.Password);
        }

        return webProxy;
    }
}
