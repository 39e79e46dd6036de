/*
 * Exercises the core service registrations against real services. It covers an HTTP client routed
 * through a local Kestrel echo app that plays the proxy, proxy settings read from configuration,
 * URL path encoding, the JSON serializer and enum-member converter, and the mapping of Microsoft
 * log levels onto Serilog. Most tests build a container with TestServers.CoreServices over an
 * in-memory configuration, resolve one service and compare its output with literal expected
 * values.
 */
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Core.Extensions;
using Lorronix.Library.Core.Proxy;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Serialization;
using Lorronix.Library.Serialization.Json;
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Xunit;

namespace Lorronix.Library.Core.Tests;

public class CoreServicesTests
{
    [Fact]
    public async Task HttpClientWithDefaults_SendsClientHeaders_ThroughConfiguredProxy()
    {
        // The assertion expects es-ES in Accept-Language. Default headers are filled when
        // CreateClient runs, so the culture has to be set before that call.
        CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
        // The echo app stands in for the proxy. The target host uses the reserved .invalid domain,
        // which never resolves, so a response can only arrive through the configured proxy URI.
        await using var proxy = await TestServers.Start(app => app.MapGet("/echo", (HttpRequest request) =>
            string.Join('|', request.Host, request.Headers["X-Lorronix-Client-Id"], request.Headers.AcceptLanguage, request.Headers["X-Lorronix-Version"])));
        // ClientId becomes the X-Lorronix-Client-Id header value, and Proxy:Uri points at the echo
        // app's bound address.
        var services = TestServers.CoreServices(TestServers.Configuration(
            ("Communication:ClientId", "Player"), ("Communication:ValidateCertificate", "true"), ("Communication:Proxy:Uri", TestServers.Address(proxy).ToString())));
        // Both hooks matter: ConfigureHttpClient adds the client id, language and version headers,
        // and the primary handler hook is what routes ContentHttpClient through the proxy from
        // configuration.
        services.AddHttpClient("ContentHttpClient")
            .ConfigureHttpClient((serviceProvider, httpClient) => httpClient.DefaultRequestHeaders.AddDefaultHttpHeaders(serviceProvider))
            .ConfigurePrimaryHttpMessageHandler((messageHandler, serviceProvider) => messageHandler.AddDefaultHttpMessageHandlerConfiguration("ContentHttpClient", serviceProvider));
        await using var provider = services.BuildServiceProvider();

        var body = await provider.GetRequiredService<IHttpClientFactory>().CreateClient("ContentHttpClient").GetStringAsync("http://lorronix.invalid/echo");

        // The body is four values joined by '|': host, client id, language and version. The
        // version is read from the same provider, so the test doesn't depend on its value.
        Assert.Equal($"lorronix.invalid|Player|es-ES|{provider.GetRequiredService<IVersionProvider>().GetVersion()}", body);
        // The machine name is the first argument that CoreServices passes to AddEnvironment.
        Assert.Equal("lorronix-machine", provider.GetRequiredService<IEnvironment>().MachineName);
    }

    [Fact]
    public void WebProxyService_BuildsProxyFromConfiguration_AndLeavesClientsAloneWithoutOne()
    {
        // Bypass:0 is the configuration binder's array syntax and yields a one-element bypass
        // list. The credentials' user name surfaces as a NetworkCredential.
        var withProxy = TestServers.CoreServices(TestServers.Configuration(("Communication:Proxy:Uri", "http://proxy.invalid:3128"),
            ("Communication:Proxy:Bypass:0", "intranet.invalid"), ("Communication:Proxy:Credentials:UserName", "ana"))).BuildServiceProvider();
        var proxy = withProxy.GetRequiredService<IWebProxyService>().GetCustomProxy();
        Assert.Equal(new Uri("http://proxy.invalid:3128"), proxy.Address);
        Assert.Equal(["intranet.invalid"], proxy.BypassList);
        Assert.Equal("ana", ((NetworkCredential)proxy.Credentials!).UserName);

        // With an empty configuration, no proxy is built.
        var withoutProxy = TestServers.CoreServices(TestServers.Configuration()).BuildServiceProvider();
        var set = false;
        // The setter callback flips set, so the assertion below catches any call to it.
        withoutProxy.GetRequiredService<IWebProxyService>().TryToSetupProxy("c", _ => set = true, () => null!);
        Assert.False(set);
        Assert.Null(withoutProxy.GetRequiredService<IWebProxyService>().GetCustomProxy());
    }

    [Fact]
    public void UrlTools_EncodeEachPathSegment_KeepingSchemeAndPort()
    {
        // The URL mixes a space, a '#' and a non-ASCII letter so that each escaping case shows up.
        const string url = "http://host:5000/My Scenes/a#1 ñ.zip";
        var encoded = UrlTools.PathEncode(url);
        // Only the path segments change: space becomes %20, '#' becomes %23, and ñ becomes its
        // UTF-8 bytes %C3%B1. The scheme, host, port, ':' and '/' stay as they are.
        Assert.Equal("http://host:5000/My%20Scenes/a%231%20%C3%B1.zip", encoded);
        Assert.Equal(url, encoded.PathDecode());
    }

    [Fact]
    public async Task SerializationService_UsesTheApplicationJsonOptions()
    {
        var services = new ServiceCollection().AddSerialization();
        // These options are configured after AddSerialization. The camel-case names in the output
        // therefore show that the serializer takes JsonSerializerOptions from the container.
        services.Configure<JsonSerializerOptions>(options => options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase);
        var serializer = services.BuildServiceProvider().GetRequiredService<ISerializationService>().GetJsonSerializer();

        // UserName becomes userName through the naming policy, and Scope.Private becomes
        // v2-private through the converter on the record property.
        Assert.Equal("{\"userName\":\"ana\",\"scope\":\"v2-private\"}", serializer.Serialize(new Account("ana", Scope.Private)));
        using var stream = new MemoryStream();
        await serializer.SerializeAsync(stream, new Account("ana", Scope.Published), CancellationToken.None);
        // The position is rewound because writing left the stream at its end, where reading would
        // find no JSON.
        stream.Position = 0;
        // The comparison relies on record value equality.
        Assert.Equal(new Account("ana", Scope.Published), await serializer.DeserializeAsync<Account>(stream, CancellationToken.None));
    }

    [Fact]
    public void JsonEnumMemberStringEnumConverter_UsesEnumMemberNames()
    {
        var options = new JsonSerializerOptions { Converters = { new JsonEnumMemberStringEnumConverter() } };
        Assert.Equal("\"v2-private\"", System.Text.Json.JsonSerializer.Serialize(Scope.Private, options));
        // EnumMember values are matched ignoring case, so V2-PRIVATE reads as Private.
        Assert.Equal(Scope.Private, System.Text.Json.JsonSerializer.Deserialize<Scope>("\"V2-PRIVATE\"", options));
        // A member without EnumMember is read by its own name.
        Assert.Equal(Scope.Published, System.Text.Json.JsonSerializer.Deserialize<Scope>("\"Published\"", options));
        // Text matching neither an EnumMember value nor a member name throws JsonException.
        Assert.Throws<JsonException>(() => System.Text.Json.JsonSerializer.Deserialize<Scope>("\"other\"", options));
    }

    [Fact]
    public void LoggingConfiguration_MapsMicrosoftLevelsToSerilog()
    {
        // Default Warning turns Information off. Critical maps to Fatal, so Error is off for
        // Lorronix.Noisy, and None must turn off even Fatal for Lorronix.Quiet.
        var configuration = TestServers.Configuration(("Logging:LogLevel:Default", "Warning"), ("Logging:LogLevel:Lorronix.Noisy", "Critical"), ("Logging:LogLevel:Lorronix.Quiet", "None"));
        using var logger = new LoggerConfiguration().ReadFrom.LoggingConfiguration(configuration).CreateLogger();
        Assert.False(logger.IsEnabled(LogEventLevel.Information));
        Assert.True(logger.IsEnabled(LogEventLevel.Warning));
        // The SourceContext Lorronix.Noisy.Part falls under the Lorronix.Noisy override by prefix.
        Assert.False(logger.ForContext("SourceContext", "Lorronix.Noisy.Part").IsEnabled(LogEventLevel.Error));
        Assert.False(logger.ForContext("SourceContext", "Lorronix.Quiet.Part").IsEnabled(LogEventLevel.Fatal));
    }

    /// <summary>
    /// Private carries an EnumMember value and Published doesn't, which gives the converter tests
    /// both lookup paths.
    /// </summary>
    private enum Scope
    {
        [EnumMember(Value = "v2-private")] Private,
        Published
    }

    /// <summary>
    /// The converter is attached to the property, so serialization uses it even when the options
    /// list no converters.
    /// </summary>
    private sealed record Account(string UserName, [property: System.Text.Json.Serialization.JsonConverter(typeof(JsonEnumMemberStringEnumConverter))] Scope Scope);
}
