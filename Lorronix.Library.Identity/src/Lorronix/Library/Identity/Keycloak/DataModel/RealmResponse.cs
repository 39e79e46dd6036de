/*
 * Realm discovery response that adds token-service and account-service URLs to the error fields;
 * KeycloakClient uses the account-service URL to read and write the account.
 */
using System.Text.Json.Serialization;

namespace Lorronix.Library.Identity.Keycloak.DataModel;

internal sealed class RealmResponse : BaseResponse
{
    [JsonPropertyName("token-service")]
    public string? TokenService { get; }

    [JsonPropertyName("account-service")]
    public string? AccountService { get; }

    [JsonConstructor]
    public RealmResponse(string? error, string? errorDescription, string? tokenService, string? accountService)
        : base(error, errorDescription)
    {
        TokenService = tokenService;
        AccountService = accountService;
    }
}
