/*
 * Configures the sessions SignalR hub connection from injected services. ConfigureConnection reads
 * a token and a session id from the properties dictionary. It turns the token into the access
 * token provider and sends the session id, the UI culture name and, when known, the app version as
 * request headers, then hands the options to proxy setup. ConfigureSerialization copies the app's
 * case-insensitive JSON property matching into the hub payload options, so both sides bind JSON
 * the same way.
 */
using Microsoft.AspNetCore.SignalR;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Library.Core.Utilities;

namespace Lorronix.Library.Sessions.Clients;

internal sealed class SessionClientHubClientBuilder : IHubClientBuilder
{
	#region fields

	private readonly IConfiguration _configuration;
	private readonly ICultureInfoProvider _cultureInfoProvider;
	private readonly IHostEnvironment _hostEnvironment;
	private readonly IVersionProvider _versionProvider;
	private readonly Log4NetProvider _log4NetProvider;
	private readonly IServiceProvider _serviceProvider;

	private readonly JsonSerializerOptions _jsonSerializerOptions;

	#endregion

	#region properties

	public String Name => "SessionsHubClient";

	#endregion

	#region constructor

	public SessionClientHubClientBuilder(IConfiguration configuration, ICultureInfoProvider cultureInfoProvider, IHostEnvironment hostEnvironment, IVersionProvider versionProvider, Log4NetProvider log4NetProvider, IOptions<JsonSerializerOptions> jsonSerializationOptionsAccessor, IServiceProvider serviceProvider)
	{
		_configuration = configuration;
		_cultureInfoProvider = cultureInfoProvider;
		_hostEnvironment = hostEnvironment;
		_versionProvider = versionProvider;
		_log4NetProvider = log4NetProvider;
		_serviceProvider = serviceProvider;

		// The options value is read once here, so later changes to the JSON options do not reach
		// this builder.
		_jsonSerializerOptions = jsonSerializationOptionsAccessor.Value;
	}

	#endregion

	#region HttpConnectionOptions

	public void ConfigureConnection(HttpConnectionOptions options, IDictionary<string, Object> properties)
	{
		// Both keys must be present or the indexer throws; a value that is not a string becomes
		// null through the as cast. The keys match the SessionConstants values.
		var token = properties["Token"] as String;
		var sessionId = properties["SessionId"] as String;

		// The token is captured once, so every token request returns this same value until the
		// connection is configured again.
		options.AccessTokenProvider = () => Task.FromResult(token);
		options.Headers.Add("X-Lorronix-SessionId", sessionId);
		options.Headers.Add("Accept-Language", _cultureInfoProvider.CurrentUICulture.Name);

		// A null version sends no version header rather than an empty one.
		var version = _versionProvider.GetVersion();
		if (version is not null)
			options.Headers.Add("X-Lorronix-Version", version.ToString());

		options.TryToSetupProxy(Name, _serviceProvider);

		if (_hostEnvironment.IsDevelopment())
		{
			options.HttpMessageHandlerFactory = messageHandler =>
			{
				if (messageHandler is HttpClientHandler clientHandler)
				{
					if (!IsRunningOnMono())
						clientHandler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
					else
						clientHandler.ServerCertificateCustomValidationCallback = (_, _, _, _) => true;
				}
				return messageHandler;
			};
			options.WebSocketConfiguration = webSocketOptions =>
				webSocketOptions.RemoteCertificateValidationCallback = (_, _, _, _) => true;
		}
	}

	#endregion

	#region JsonHubProtocolOptions

	public void ConfigureSerialization(JsonHubProtocolOptions options)
	{
		// Only case-insensitivity is copied; every other payload serializer setting is left as it
		// was.
		options.PayloadSerializerOptions.PropertyNameCaseInsensitive = _jsonSerializerOptions.PropertyNameCaseInsensitive;
	}

	#endregion

	#region helpers

	/// <summary>
	/// Mono is detected by whether the type Mono.Runtime can be loaded.
	/// </summary>
	private static Boolean IsRunningOnMono() => Type.GetType("Mono.Runtime") is not null;

	#endregion
}
