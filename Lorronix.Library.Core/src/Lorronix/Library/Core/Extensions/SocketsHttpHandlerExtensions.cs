/*
 * Configures a SocketsHttpHandler for a named client by handing its proxy setting to the
 * registered IWebProxyService, and changes its TLS options when the host runs in Development.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Lorronix.Library.Core.Proxy;

namespace Lorronix.Library.Core.Extensions;

public static class SocketsHttpHandlerExtensions
{
    public static void AddDefaultSocketsHttpHandlerConfiguration(this SocketsHttpHandler socketsHttpHandler,
        string clientName, IServiceProvider serviceProvider)
    {
        // Proxy setup runs in every environment, before the Development check.
        TryToSetupProxy(socketsHttpHandler, clientName, serviceProvider);
        if (serviceProvider.GetRequiredService<IHostEnvironment>().IsDevelopment())
        {
            socketsHttpHandler.SslOptions.RemoteCertificateValidationCallback =
                (_, _, _, _) => true;
        }
    }

    public static void TryToSetupProxy(this SocketsHttpHandler socketsHttpHandler, string clientName,
        IServiceProvider serviceProvider)
    {
        // The service gets a setter and a getter over the handler's Proxy, so it can read the
        // current value and replace it. GetRequiredService throws if no IWebProxyService is
        // registered.
        serviceProvider.GetRequiredService<IWebProxyService>()
            .TryToSetupProxy(clientName, webProxy => { socketsHttpHandler.Proxy = webProxy; },
                () => socketsHttpHandler.Proxy);
    }
}
