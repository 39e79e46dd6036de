/*
 * Checks whether the cloud content service is authorized and, if not, runs a Nextcloud login. The
 * login fetches a login request, sends its URL through the messenger, polls for credentials and
 * passes them to the service. HasToValidate returns true while the service is unauthorized.
 */
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Library.Content;
using Lorronix.Library.Content.Nextcloud;

namespace Lorronix.Applications.Content;

public class ContentAccountValidator : IContentAccountValidator
{
    private readonly ICloudContentService _cloudContentService;
    private readonly IMessenger _messenger;
    private readonly INextcloudClient _nextcloudClient;

    public ContentAccountValidator(ICloudContentService cloudContentService, IMessenger messenger, INextcloudClient nextcloudClient)
    {
        _cloudContentService = cloudContentService;
        _messenger = messenger;
        _nextcloudClient = nextcloudClient;
    }

    public virtual async Task<bool> HasToValidate(CancellationToken cancellationToken)
    {
        return !await _cloudContentService.IsAuthorized(cancellationToken);
    }

    public async Task Validate(CancellationToken cancellationToken)
    {
        CloudContentAuthorizationResult result;
        // Each failed result starts over with a fresh login request rather than reusing the
        // earlier poll token; the loop ends only on Authorized or when a call throws.
        do
        {
            var response = await _nextcloudClient.GetLoginRequestResponse(cancellationToken);
            _messenger.Send(new NextcloudAccountLoginMessage(new Uri(response.Login)));

            var nextcloudCredentials = await _nextcloudClient.PollForCredentials(response.Poll.Endpoint, response.Poll.Token, cancellationToken);

            result = await _cloudContentService.Authorize(nextcloudCredentials.LoginName, nextcloudCredentials.AppPassword, cancellationToken);
            // Every result is sent, including failures, so listeners learn about each attempt.
            _messenger.Send(new NextcloudAccountValidationAuthorizationResultMessage(result));
        }
        while (result != CloudContentAuthorizationResult.Authorized);
    }
}
