/*
 * Declares asynchronous, cancellable calls to check authorization, authorize with a username and
 * password, and clear credentials.
 */
using FluentResults;

namespace Lorronix.Library.Content.Nextcloud;

public interface INextcloudService
{
    Task<ResultBase> IsAuthorized(CancellationToken cancellationToken);

    Task<ResultBase> Authorize(string username, string password, CancellationToken cancellationToken);

    Task<ResultBase> ClearCredentials(CancellationToken cancellationToken);
}
