/*
 * Immutable token set returned by login and refresh; the refresh job reads ExpiresIn as seconds
 * and waits half of it.
 */
namespace Lorronix.Library.Identity;

public class TokenResponse
{
    public string AccessToken { get; }
    public string IdentityToken { get;}
    public string RefreshToken { get; }
    public int ExpiresIn { get; }

    public TokenResponse( string accessToken,  string identityToken, string refreshToken, int expiresIn)
    {
        AccessToken = accessToken;
        IdentityToken = identityToken;
        RefreshToken = refreshToken;
        ExpiresIn = expiresIn;
    }
}
