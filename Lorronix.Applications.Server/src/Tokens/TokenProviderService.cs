/*
 * Builds a signed JSON Web Token from a set of claims. It uses the issuer, audience, lifetimes,
 * signing key and algorithm from the bound token configuration.
 */
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Lorronix.Applications.Server.Tokens;

/// <summary>
/// Provides an implementation of a token provider.
/// </summary>
public class TokenProviderService : ITokenProviderService
{
    private readonly TokenConfiguration _tokenConfiguration;
    private readonly JsonWebTokenHandler _jsonWebTokenHandler = new JsonWebTokenHandler();

    public TokenProviderService(IOptions<TokenConfiguration> tokenConfigurationAccessor)
    {
        _tokenConfiguration = tokenConfigurationAccessor.Value;
    }

    public string Generate(IEnumerable<Claim> claims)
    {
        // The signing key is the UTF-8 bytes of the configured key string, paired with the
        // configured algorithm name.
        SigningCredentials credentials = new SigningCredentials(
            new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_tokenConfiguration.SecretKey)),
            _tokenConfiguration.Algorithm);

        // Claims become a dictionary keyed by type, so two claims of the same type make
        // ToDictionary throw. Expires and NotBefore are offsets in days from now: with NotBefore 0
        // and Expires 7, the token is valid from issue for seven days.
        SecurityTokenDescriptor securityTokenDescriptor =
            new SecurityTokenDescriptor
            {
                Issuer = _tokenConfiguration.Issuer,
                Audience = _tokenConfiguration.Audience,
                Claims = claims.ToDictionary(c => c.Type, c => (object)c.Value, StringComparer.Ordinal),
                Expires = DateTime.UtcNow.AddDays(_tokenConfiguration.Expires!.Value),
                NotBefore = DateTime.UtcNow.AddDays(_tokenConfiguration.NotBefore!.Value),
                SigningCredentials = credentials
            };

        return _jsonWebTokenHandler.CreateToken(securityTokenDescriptor);
    }
}
