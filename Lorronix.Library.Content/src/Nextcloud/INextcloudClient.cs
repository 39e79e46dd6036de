/*
 * Declares client calls to check authorization, fetch a login request response, and poll a given
 * endpoint with a token for credentials, each returning a result.
 */
using FluentResults;
using Lorronix.Library.Content.Nextcloud.DataModel;

namespace Lorronix.Library.Content.Nextcloud;

public interface INextcloudClient
{
    Task<ResultBase> IsAuthorized(CancellationToken cancellationToken);

    Task<Result<LoginRequestResponse>> GetLoginRequestResponse(CancellationToken cancellationToken);

    Task<Result<CredentialsResponse>> PollForCredentials(string endpoint, string token, CancellationToken cancellationToken);
}
