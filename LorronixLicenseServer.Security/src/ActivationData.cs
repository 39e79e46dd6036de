/*
 * Carries a license ID, machine ID and GUID between plain values and claims, and checks or decodes
 * activation JSON Web Tokens. ToIdentity turns the values into claims, and the identity
 * constructor reads them back. Validate checks a token's signature against the embedded
 * certificate's public key, using ActivationTokenValidationParameters for the issuer, the audience
 * and a custom lifetime rule. Read decodes a token without any checks.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace LorronixLicenseServer.Security;

/// <summary>
/// Activation JSON Web Token Data
/// </summary>
public class ActivationData
{
    /// <summary>
    /// PEM text of the certificate whose public key verifies token signatures in Validate.
    /// </summary>
    private const string Certificate = """
-----BEGIN CERTIFICATE-----
MIIDHjCCAgagAwIBAgIQQXDUfAheNaxFA9H8dy1LzzANBgkqhkiG9w0BAQsFADAX
MRUwEwYDVQQDDAxWaXJvb0xpY2Vuc2UwHhcNMTkxMjAzMDkyODAzWhcNMzcxMjMw
MjMwMDAwWjAXMRUwEwYDVQQDDAxWaXJvb0xpY2Vuc2UwggEiMA0GCSqGSIb3DQEB
AQUAA4IBDwAwggEKAoIBAQDAphbvAXMgszZpedp8WHVuErABVZMdWBmRucYdywaJ
nK3yPolEXH36Q/fC+W4dew2En1sPwoOv6AnBBT6/ptjZa1ijfgzifTdxk420ABmD
aBhBZ5pCZ4CL5uOzuzC7vmEkYhc1J4vgXR4LIcCXeVuEdVlZpkz8D8ocjp4dDBBl
zsiQUSDqHru/nEC4TuXv1Tz47+/LbC/XTjRxt/LsE7n056huNsHCvIc1LbqebeDm
l2CfsbEkChEAHcOrBrIC/8VSAsRSkrG+XnBudB9O7DLTmXFFzLwx1P4rBV/UWqyy
WSVXEGC+GS1uotewRwdYq6JklaQuYaKkoQA07hsfEgFBAgMBAAGjZjBkMA4GA1Ud
DwEB/wQEAwIFoDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwEwFAYDVR0R
BA0wC4IJbG9jYWxob3N0MB0GA1UdDgQWBBRvs4p7a8B5LPwy12pE+3CHt5pgWDAN
BgkqhkiG9w0BAQsFAAOCAQEAngf/vFQJOVUAo1uU9HJw9js9N7wKfX97KpShTMAN
L36DM2srbEVlFVg2AnhiaKbTlkxxwyGjmvDWp1ZFQl/HDTmJW5nTBbxH59ku5BoQ
we87a29VTVake2kUTUIoyoIAbIcvmWHWav4uvS0PjF55+BGEXYlAMtwWYcdJLPfh
HTMFjxzV6KtxF2Xekikt/dXxpAefVL19LC3rQlCAudQaMIudVSAgbc6HUWYRDv3B
jH3suSUVvdpyVF4zN3qx7lFonzmPdoBh818hYfsRotWzhtb7+GURER3h4Tj5Ev0a
6aRMlq10jKu242vk/stK2i8Soq389h7npsA7mhYhz9+HzQ==
-----END CERTIFICATE-----
""";

    public int LicenseId { get; }
    public string MachineId { get; }
    public string Guid { get; }
    public ActivationData(int licenseId, string machineId, string guid)
    {
        LicenseId = licenseId;
        MachineId = machineId;
        Guid = guid;
    }

    /// <summary>
    /// Reverses ToIdentity: the license ID is parsed from Name, and an empty or null Name yields
    /// int.MinValue. A non-numeric Name makes int.Parse throw, and Single throws when the MachineId
    /// or Guid claim is missing or appears more than once.
    /// </summary>
    public ActivationData(ClaimsIdentity identity)
    {
        LicenseId = !string.IsNullOrEmpty(identity.Name) ?
            int.Parse(identity.Name, CultureInfo.InvariantCulture) :
            int.MinValue;

        MachineId = identity.Claims.Single(c => c.Type.Equals(ActivationConstants.MachineId, StringComparison.Ordinal)).Value;
        Guid = identity.Claims.Single(c => c.Type.Equals(ActivationConstants.Guid, StringComparison.Ordinal)).Value;
    }

    public ClaimsIdentity ToIdentity()
    {
        Claim[] claims = new[]
        {
            new Claim(ActivationConstants.MachineId, MachineId, "http://www.w3.org/2001/XMLSchema#string"),
            new Claim(ActivationConstants.Guid, Guid, "http://www.w3.org/2001/XMLSchema#string"),
            new Claim(ActivationConstants.LicenseId, LicenseId.ToString(CultureInfo.InvariantCulture), "http://www.w3.org/2001/XMLSchema#integer32")
        };

        // The GenericIdentity named with the license ID makes Name return it, which the identity
        // constructor parses back; the LicenseId claim type holds the same number as text.
        return new ClaimsIdentity(new GenericIdentity(LicenseId.ToString(CultureInfo.InvariantCulture)), claims);
    }

    public static async Task<TokenValidationResult> Validate(string token)
    {
        JsonWebTokenHandler handler = new JsonWebTokenHandler();
        ActivationTokenValidationParameters validationParameters = new ActivationTokenValidationParameters();

        // The certificate is parsed again on every call from the ASCII bytes of the PEM text.
        X509Certificate2 certificate = new X509Certificate2(Encoding.ASCII.GetBytes(Certificate));
        validationParameters.IssuerSigningKey = new X509SecurityKey(certificate);

        // Failures are reported through the result's IsValid and Exception rather than thrown.
        return await handler.ValidateTokenAsync(token, validationParameters);
    }

    /// <summary>
    /// Decodes the token's header and payload without checking signature, issuer, audience or
    /// lifetime; the returned task is already complete.
    /// </summary>
    public static Task<JsonWebToken> Read(string token)
    {
        JsonWebTokenHandler handler = new JsonWebTokenHandler();
        JsonWebToken jsonWebToken = handler.ReadJsonWebToken(token);
        return Task.FromResult(jsonWebToken);
    }
}

/// <summary>
/// Client Activation TokenValidationParameters
/// </summary>
public class ActivationTokenValidationParameters : TokenValidationParameters
{
    /// <summary>
    /// Requires a signed token from the fixed issuer for the fixed audience, carrying an expiration
    /// time and verified by the key that Validate sets.
    /// </summary>
    public ActivationTokenValidationParameters()
    {
        ValidateIssuer = true;
        ValidIssuer = ActivationConstants.Issuer;
        ValidateAudience = true;
        ValidAudience = ActivationConstants.Audience;
        ValidateIssuerSigningKey = true;
        RequireSignedTokens = true;
        RequireExpirationTime = true;
        ValidateLifetime = true;
        LifetimeValidator = CustomLifetimeValidator;
        // CustomLifetimeValidator does not read this value.
        ClockSkew = TimeSpan.FromSeconds(300);
    }

    /// <summary>
    /// Override to get rid of skew
    /// </summary>
    /// <param name="notBefore">It's the time before which the token is not valid</param>
    /// <param name="expires">It's the expiration time of the token, which must be present</param>
    /// <param name="securityToken">It's the security token being validated</param>
    /// <param name="validationParameters">It's the current validation parameters</param>
    protected static bool CustomLifetimeValidator(DateTime? notBefore, DateTime? expires, SecurityToken securityToken, TokenValidationParameters validationParameters)
    {
        // Both times must be present, but expires is only checked for presence; the token passes
        // once the current UTC time reaches notBefore, with no skew added, so a token not valid
        // until two minutes from now fails despite the five-minute setting.
        DateTime now = DateTime.UtcNow;
        return notBefore.HasValue && expires.HasValue && now >= notBefore;
    }
}
