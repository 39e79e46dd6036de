using System.Security.Cryptography;
using LorronixLicenseServer.Security;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Lorronix.Library.Identity.Tests;

public class LicenceTests
{
    [Fact]
    public async Task Activation_token_without_a_signature_is_refused()
    {
        // A well-formed activation token for this machine with its signature stripped.
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = ActivationConstants.Issuer,
            Audience = ActivationConstants.Audience,
            Subject = new ActivationData(7, "machine", Guid.NewGuid().ToString()).ToIdentity(),
            NotBefore = DateTime.UtcNow.AddMinutes(-1),
            Expires = DateTime.UtcNow.AddDays(30),
            SigningCredentials = new SigningCredentials(new RsaSecurityKey(RSA.Create(2048)), SecurityAlgorithms.RsaSha256),
        });

        Assert.False((await ActivationData.Validate(token.Split('.')[0] + "." + token.Split('.')[1] + ".")).IsValid);
    }
}
