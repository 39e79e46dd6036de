/*
 * Event data for a completed token refresh, carrying the new access, identity and refresh tokens.
 * All three are get-only and fixed by the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Identity.Events;

[ExcludeFromCodeCoverage]
public class AccessTokenRefreshedEventArgs : EventArgs
{
    public string AccessToken { get; }
    public string IdentityToken { get; }
    public string RefreshToken { get; }

    public AccessTokenRefreshedEventArgs(string accessToken, string identityToken, string refreshToken)
    {
        AccessToken = accessToken;
        IdentityToken = identityToken;
        RefreshToken = refreshToken;
    }
}
