using System.Security.Cryptography;
using LorronixLicenseServer.Security;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace Lorronix.Library.Identity.Tests;

public class LicenceTests
{
    [Fact]
    public async Task Activation_token_not_signed_by_the_licence_server_is_refused()
    {
        // A well-formed activation token for this machine, signed by any key but the licence server's.
        var token = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = ActivationConstants.Issuer,
            Audience = ActivationConstants.Audience,
            Subject = new ActivationData(7, "machine", Guid.NewGuid().ToString()).ToIdentity(),
            NotBefore = DateTime.UtcNow.AddMinutes(-1),
            Expires = DateTime.UtcNow.AddDays(30),
            SigningCredentials = new SigningCredentials(new RsaSecurityKey(RSA.Create(2048)), SecurityAlgorithms.RsaSha256),
        });

        Assert.False((await ActivationData.Validate(token)).IsValid);
        Assert.False((await ActivationData.Validate(token.Split('.')[0] + "." + token.Split('.')[1] + ".")).IsValid);
    }
}
