/*
 * Contract for login and logout through a browser; login yields a token response, and logout
 * accepts an optional identity token.
 */
using Duende.IdentityModel.OidcClient.Browser;
using FluentResults;

namespace Lorronix.Library.Identity;

using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

public interface IIdentityBrowserClient
{
    Task<Result<TokenResponse>> Login(IBrowser browser, CancellationToken cancellationToken);
    Task<ResultBase> Logout(IBrowser browser, string? identityToken, CancellationToken cancellationToken);
}
