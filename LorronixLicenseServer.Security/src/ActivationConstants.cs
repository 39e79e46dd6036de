/*
 * Shared string values naming the activation authentication scheme, the token audience and issuer,
 * and the claim types that carry activation data.
 */
namespace LorronixLicenseServer.Security;

/// <summary>
/// Client Activation Constants
/// </summary>
public static class ActivationConstants
{
    public const string AuthenticationScheme = "Activation";
    public const string Audience = "Lorronix";
    public const string Issuer = "LorronixLicenseServer";
    public const string LicenseId = "unique_name";
    public const string MachineId = "MachineId";
    public const string Guid = "Guid";
}
