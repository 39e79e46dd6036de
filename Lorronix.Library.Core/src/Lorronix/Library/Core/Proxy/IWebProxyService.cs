/*
 * Declares proxy setup for a named client through setter and getter callbacks, plus retrieval of a
 * custom WebProxy.
 */
using System.Net;

namespace Lorronix.Library.Core.Proxy;

public interface IWebProxyService
{
    void TryToSetupProxy(string clientName,
                         Action<IWebProxy> proxySetterCallback,
                         Func<IWebProxy> proxyGetterCallback);

    WebProxy GetCustomProxy();
}
