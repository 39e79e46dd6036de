/*
 * Builds and signs a JWT from a set of claims, using settings read once from TokenConfiguration.
 * The key is the UTF-8 bytes of SecretKey, used with the configured algorithm, issuer and
 * audience, and the expiry and not-before times are offsets in days from now.
 */
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Lorronix.Sessions.Server.Configuration;

namespace Lorronix.Sessions.Server.Auth;

internal sealed class TokenProviderService : ITokenProviderService
{
    private readonly JsonWebTokenHandler _jsonWebTokenHandler = new();
    private readonly TokenConfiguration _tokenConfiguration;

    public TokenProviderService(IOptions<TokenConfiguration> tokenConfigurationAccessor)
    {
        _tokenConfiguration = tokenConfigurationAccessor.Value;
    }

    public string Generate(IEnumerable<Claim> claims)
    {
        var securityKey =
            new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_tokenConfiguration.SecretKey));
        var credentials = new SigningCredentials(securityKey, _tokenConfiguration.Algorithm);

        // Claims of the same type, compared ordinally, are merged: a single value stays a string
        // and several become a string array, so two role claims a and b give role: [a, b]. Expires
        // and NotBefore must be set, because casting a null double throws; both are day counts
        // added to the current UTC time.
        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Issuer = _tokenConfiguration.Issuer,
            Audience = _tokenConfiguration.Audience,
            Expires = DateTime.UtcNow.AddDays((double)_tokenConfiguration.Expires!),
            NotBefore = DateTime.UtcNow.AddDays((double)_tokenConfiguration.NotBefore!),
            SigningCredentials = credentials,
            Claims = claims.GroupBy(c => c.Type, StringComparer.Ordinal)
                .ToDictionary(
                    g => g.Key,
                    g => g.Count() == 1 ? (object)g.First().Value : g.Select(c => c.Value).ToArray(),
                    StringComparer.Ordinal)
        };

        return _jsonWebTokenHandler.CreateToken(tokenDescriptor);
    }
}
