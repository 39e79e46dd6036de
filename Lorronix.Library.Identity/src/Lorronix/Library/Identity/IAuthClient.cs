/*
 * Declares the identity-server operations: password login, refreshing a token pair, and reading or
 * writing custom attributes of the signed-in account as string pairs; AuthClient implements it,
 * and IdentityService and RefreshAccessTokenService call it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Identity.Keycloak.DataModel;

namespace Lorronix.Library.Identity;

public interface IAuthClient
{
    Task<LoginResponse> Login(string username, string password, CancellationToken cancellationToken);

    Task<IDictionary<string, string>> ReadAttributes(IEnumerable<string> attributeNames, CancellationToken cancellationToken);

    Task WriteAttributes(IDictionary<string, string> attributes, CancellationToken cancellationToken);

    /// <summary>
    /// Refresh the keycloak access token
    /// </summary>
    Task<LoginResponse> RefreshAccessToken(string? refreshToken, CancellationToken cancellationToken);
}
