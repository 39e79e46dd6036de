/*
 * Gives the partial session and token clients constructors that take an HttpClient plus
 * JsonSerializerOptions, which become their instance settings.
 */
using System.Net.Http;
using System.Text.Json;

namespace Lorronix.Library.Sessions.Clients;

public partial class SessionsClient : ISessionsClient
{
    public SessionsClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions) : this(httpClient) => _instanceSettings = jsonSerializerOptions;
}

public partial class TokenClient : ITokenClient
{
    public TokenClient(HttpClient httpClient, JsonSerializerOptions jsonSerializerOptions) : this(httpClient) => _instanceSettings = jsonSerializerOptions;
}
