/*
 * Contract for direct calls to the identity server: password login, token refresh, revocation and
 * introspection. Every call returns a FluentResults result, and all but login take the client
 * secret on each call.
 */
using FluentResults;

namespace Lorronix.Library.Identity;

using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

public interface IIdentityClient
{
    Task<Result<TokenResponse>> Login(string username, string password, CancellationToken cancellationToken);
    Task<Result<TokenResponse>> RefreshAccessToken(string refreshToken, string clientSecret, CancellationToken cancellationToken);
    Task<ResultBase> RevokeToken(string token, string clientSecret, CancellationToken cancellationToken);
    Task<Result<TokenIntrospectionResponse>> TokenIntrospection(string token, string clientSecret, CancellationToken cancellationToken);
}
