/*
 * Contracts shared by licence activation: the activation service, the licence-server connection
 * that returns an ActivationResult, the result codes, a context holding the current token and the
 * server URL setting.
 */
namespace Lorronix.Applications.License;

public interface IActivationService
{
    Task<ActivationResultCode> Update(CancellationToken cancellationToken);
    Task<string> GetLicenseGuid(CancellationToken cancellationToken);
    Task<DateTime?> GetLicenseExpirationDate(CancellationToken cancellationToken);
    Task TryToSetLocalToken(CancellationToken cancellationToken);
    Task DeleteLocalLicense(CancellationToken cancellationToken);
}

public interface ILicenseServerConnection
{
    Task<ActivationResult> Update(string version, string machineId, CancellationToken cancellationToken);
}

public interface ILicenseExpirationService;

internal sealed class LicenseExpirationService : ILicenseExpirationService;

public enum ActivationResultCode
{
    Ok,
    Unauthorized,
    Refused,
    UnexpectedError,
}

/// <summary>
/// Token stays null unless a token came back; LicenseServerConnection sets it only together with
/// Ok.
/// </summary>
public sealed record ActivationResult(ActivationResultCode Code, string? Token = null);

public class LicenseContext
{
    public string? Token { get; set; }
}

public class LicenseConfiguration
{
    public Uri ServerUrl { get; set; } = null!;
}
