/*
 * Base model for Keycloak JSON responses with the error and error_description fields; both are
 * get-only and set through the constructor.
 */
using System.Text.Json.Serialization;

namespace Lorronix.Library.Identity.Keycloak.DataModel;

public class BaseResponse
{
    [JsonPropertyName("error")]
    public string? Error { get; }

    [JsonPropertyName("error_description")]
    public string? ErrorDescription { get; }

    [JsonConstructor]
    public BaseResponse(string? error, string? errorDescription)
    {
        Error = error;
        ErrorDescription = errorDescription;
    }
}
