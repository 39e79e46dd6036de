/*
 * The header method resolves the communication settings, UI culture and version provider from the
 * service provider and adds three headers. The handler method picks by handler type. A
 * SocketsHttpHandler gets the proxy and, if validation is off, a callback on its SSL options. An
 * HttpClientHandler goes through AddDefaultHttpClientHandlerConfiguration, and any other handler
 * is left unchanged.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Proxy;
using Lorronix.Library.Core.Utilities;

namespace Lorronix.Library.Core.Extensions;

/// <summary>
/// The defaults every HTTP client of the applications shares: the culture, client id and version headers, the
/// configured proxy, and certificate validation switched off when "Communication:ValidateCertificate" is false.
/// </summary>
public static class HttpDefaultsExtensions
{
    public static void AddDefaultHttpHeaders(this HttpRequestHeaders headers, IServiceProvider serviceProvider)
    {
        var communicationConfiguration = serviceProvider.GetRequiredService<IOptions<CommunicationConfiguration>>().Value;

        // Added without parsing, so the culture name, client id and version are sent as given.
        headers.TryAddWithoutValidation(HeaderNames.AcceptLanguage, serviceProvider.GetRequiredService<ICultureInfoProvider>().CurrentUICulture.Name);
        headers.TryAddWithoutValidation(HeaderNames.LorronixClientId, communicationConfiguration.ClientId);
        headers.TryAddWithoutValidation(HeaderNames.LorronixVersion, serviceProvider.GetRequiredService<IVersionProvider>().GetVersion().ToString());
    }

    public static void AddDefaultHttpMessageHandlerConfiguration(this HttpMessageHandler messageHandler, string clientName, IServiceProvider serviceProvider)
    {
        switch (messageHandler)
        {
            case SocketsHttpHandler socketsHttpHandler:
                socketsHttpHandler.TryToSetupProxy(clientName, serviceProvider);
                if (!ValidateCertificate(serviceProvider))
                {
                    // Returns true for every certificate, so chain and host-name errors no longer
                    // fail the connection.
                    socketsHttpHandler.SslOptions.RemoteCertificateValidationCallback = (_, _, _, _) => true;
                }
                break;
            case HttpClientHandler httpClientHandler:
                httpClientHandler.AddDefaultHttpClientHandlerConfiguration(clientName, serviceProvider);
                break;
        }
    }

    public static void AddDefaultHttpClientHandlerConfiguration(this HttpClientHandler httpClientHandler, string clientName, IServiceProvider serviceProvider)
    {
        // The setter and getter let the proxy service assign the handler's proxy and read it back.
        serviceProvider.GetRequiredService<IWebProxyService>()
            .TryToSetupProxy(clientName, webProxy => httpClientHandler.Proxy = webProxy, () => httpClientHandler.Proxy!);
        if (!ValidateCertificate(serviceProvider))
        {
            httpClientHandler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        }
    }

    /// <summary>
    /// Resolved on each call, so the options value current at that time decides.
    /// </summary>
    private static bool ValidateCertificate(IServiceProvider serviceProvider)
        => serviceProvider.GetRequiredService<IOptions<CommunicationConfiguration>>().Value.ValidateCertificate;
}
