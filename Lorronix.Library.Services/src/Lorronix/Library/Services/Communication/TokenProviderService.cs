/*
 * Builds and signs a JWT from the given claims. It uses the issuer, audience, key and day-based
 * lifetimes that it reads once from TokenConfiguration at construction.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

#nullable enable

namespace Lorronix.Library.Services.Communication;

internal sealed class TokenProviderService : ITokenProviderService
{
    private readonly TokenConfiguration _tokenConfiguration;

    public TokenProviderService(IOptions<TokenConfiguration> tokenConfigurationAccessor)
    {
        _tokenConfiguration = tokenConfigurationAccessor.Value;
    }

    public string Generate(IEnumerable<Claim> claims)
    {
        // The key is the UTF-8 bytes of SecretKey. Validating the HMAC-SHA256 signature needs
        // these same bytes.
        var credentials = new SigningCredentials(
            key: new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_tokenConfiguration.SecretKey!)),
            algorithm: SecurityAlgorithms.HmacSha256);

        var tokenDescriptor = new SecurityTokenDescriptor
        {
            Issuer = _tokenConfiguration.Issuer,
            Audience = _tokenConfiguration.Audience,
            Claims = claims.ToDictionary(static (c) => c.Type, static (c) => (object)c.Value, StringComparer.Ordinal),
            Expires = DateTime.UtcNow.AddDays(_tokenConfiguration.Expires!.Value),
            NotBefore = DateTime.UtcNow.AddDays(_tokenConfiguration.NotBefore!.Value),
            SigningCredentials = credentials
        };

        var token = new JwtSecurityTokenHandler().CreateJwtSecurityToken(tokenDescriptor);

        return token.RawData;
    }
}
