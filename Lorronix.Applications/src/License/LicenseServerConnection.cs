/*
 * Makes one activation-update call and maps its outcome. A non-empty token gives Ok with that
 * token, and a missing or empty token gives UnexpectedError. A 401 gives Unauthorized, and a 403
 * or 409 gives Refused. Any other status or exception is not caught and reaches the caller.
 */
using System.Net;

namespace Lorronix.Applications.License;

/// <summary>
/// Asks the licence server to renew the activation token; a refusal or an error is returned as its code.
/// </summary>
internal sealed class LicenseServerConnection(IActivateClient activateClient) : ILicenseServerConnection
{
    public async Task<ActivationResult> Update(string version, string machineId, CancellationToken cancellationToken)
    {
        try
        {
            var response = await activateClient.UpdateAsync(new ActivationUpdateRequest { Version = version, MachineId = machineId }, cancellationToken);
            // A successful answer whose token is null or empty counts as UnexpectedError, not Ok.
            return string.IsNullOrEmpty(response.Token)
                ? new ActivationResult(ActivationResultCode.UnexpectedError)
                : new ActivationResult(ActivationResultCode.Ok, response.Token);
        }
        catch (ApiException exception) when (exception.StatusCode is (int)HttpStatusCode.Unauthorized)
        {
            return new ActivationResult(ActivationResultCode.Unauthorized);
        }
        catch (ApiException exception) when (exception.StatusCode is (int)HttpStatusCode.Forbidden or (int)HttpStatusCode.Conflict)
        {
            return new ActivationResult(ActivationResultCode.Refused);
        }
    }
}
