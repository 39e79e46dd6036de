/*
 * Runs an interactive login against the Nextcloud service until the service reports authorization.
 * HasToValidate asks the service whether it is already authorized. Validate resolves a client on
 * each pass, requests a login flow, sends the login address to listeners, polls for credentials
 * and hands them to the service. Every pass ends by broadcasting whether it succeeded.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Content.Nextcloud;

namespace Lorronix.Applications.Content.Nextcloud;

public class NextcloudAccountValidator(
    IMessenger messenger,
    INextcloudService nextcloudService,
    IServiceProvider serviceProvider) : INextcloudAccountValidator
{
    public virtual async Task<bool> HasToValidate(CancellationToken cancellationToken)
    {
        var result = await nextcloudService.IsAuthorized(cancellationToken);

        // A failed authorization check counts as needing validation, so a service error also
        // starts the login flow.
        return !result.IsSuccess;
    }

    public async Task Validate(CancellationToken cancellationToken)
    {
        bool authorized = false;

        // Loops until authorization succeeds; failures are retried after a one-second pause, and
        // only cancellation ends the loop otherwise.
        do
        {
            // Resolved inside the loop, so each retry uses whatever instance the container
            // supplies at that moment.
            var nextcloudClient = serviceProvider.GetRequiredService<INextcloudClient>();
            var loginRequestResult = await nextcloudClient.GetLoginRequestResponse(cancellationToken);

            if (loginRequestResult.IsSuccess)
            {
                messenger.Send(new NextcloudAccountLoginMessage(new Uri(loginRequestResult.Value.Login)));

                var pollResult =
                    await nextcloudClient.PollForCredentials(loginRequestResult.Value.Poll.Endpoint,
                        loginRequestResult.Value.Poll.Token,
                        cancellationToken);

                if (pollResult.IsSuccess)
                {
                    var authorizationRequest = await nextcloudService.Authorize(pollResult.Value.LoginName,
                        pollResult.Value.AppPassword, cancellationToken);

                    authorized = authorizationRequest.IsSuccess;
                }
            }

            // Sent after every attempt. A failed login request or poll leaves authorized false, so
            // listeners also see those failures.
            messenger.Send(new NextcloudAccountValidationAuthorizationResultMessage(authorized));

            if (!authorized)
            {
                // A cancelled token makes this delay throw, which ends the loop.
                await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
            }
        } while (!authorized);
    }
}
