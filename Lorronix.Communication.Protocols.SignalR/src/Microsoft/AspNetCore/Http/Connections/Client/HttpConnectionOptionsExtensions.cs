/*
 * Hands proxy setup for SignalR HTTP connection options to the registered IWebProxyService, keyed
 * by a client name.
 */
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Core.Proxy;

namespace Microsoft.AspNetCore.Http.Connections.Client
{
    public static class HttpConnectionOptionsExtensions
    {
        public static void TryToSetupProxy(this HttpConnectionOptions httpConnectionOptions, string clientName, IServiceProvider serviceProvider)
        {
            var webProxyService = serviceProvider.GetRequiredService<IWebProxyService>();
            // The service gets a setter and a getter for Proxy, so it can both read the current
            // value and assign one.
            webProxyService.TryToSetupProxy(clientName, webProxy => httpConnectionOptions.Proxy = webProxy, () => httpConnectionOptions.Proxy);
        }
    }
}
