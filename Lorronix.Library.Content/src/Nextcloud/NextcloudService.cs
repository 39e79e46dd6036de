/*
 * Stores, checks and clears the Nextcloud credentials. Authorize writes them to the identity
 * account before checking them, IsAuthorized reads them back and checks them, and ClearCredentials
 * empties both the context and the stored attributes. To check them, TryAuthorize first fills the
 * shared NextcloudContext and only then calls the client's current-user check, so the context
 * holds the candidate credentials during that request. The context keeps them even when the check
 * fails. The identity and Nextcloud clients are resolved from the provider on each call.
 */
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity.Keycloak;

namespace Lorronix.Library.Content.Nextcloud;

/// <summary>
/// Keeps the Nextcloud login name and app password as identity-account attributes and applies
/// them to the <see cref="NextcloudContext"/> that the Nextcloud and WebDAV clients read.
/// </summary>
internal sealed class NextcloudService(
    IServiceProvider serviceProvider,
    IOptions<NextcloudOptions> nextcloudOptionsAccessor,
    IOptions<NextcloudContext> nextcloudContextAccessor,
    ILogger<NextcloudService> logger) : INextcloudService
{
    private const string DavFolderBaseUrl = "remote.php/dav/files";

    public async Task<ResultBase> IsAuthorized(CancellationToken cancellationToken)
    {
        var attributesResult = await serviceProvider.GetRequiredService<IKeycloakClient>().ReadAttributes(
            [Constants.WebDavLoginNameAttribute, Constants.WebDavPasswordAttribute], cancellationToken);
        if (attributesResult.IsFailed)
        {
            return attributesResult;
        }

        attributesResult.Value.TryGetValue(Constants.WebDavLoginNameAttribute, out var loginName);
        attributesResult.Value.TryGetValue(Constants.WebDavPasswordAttribute, out var appPassword);
        // A login name without a password, or the reverse, fails here without any request to
        // Nextcloud.
        if (string.IsNullOrEmpty(loginName) || string.IsNullOrEmpty(appPassword))
        {
            return Result.Fail("No Nextcloud credentials stored");
        }

        return await TryAuthorize(loginName, appPassword, cancellationToken);
    }

    public async Task<ResultBase> Authorize(string username, string password, CancellationToken cancellationToken)
    {
        // A failed write stops here; credentials that then fail the check stay stored.
        var writeResult = await WriteCredentials(username, password, cancellationToken);
        if (writeResult.IsFailed)
        {
            return writeResult;
        }

        return await TryAuthorize(username, password, cancellationToken);
    }

    public async Task<ResultBase> ClearCredentials(CancellationToken cancellationToken)
    {
        var nextcloudContext = nextcloudContextAccessor.Value;
        // The context is emptied before the write, so it stays empty even if the write fails.
        nextcloudContext.LoginName = string.Empty;
        nextcloudContext.AppPassword = string.Empty;

        return await WriteCredentials(string.Empty, string.Empty, cancellationToken);
    }

    private async Task<ResultBase> WriteCredentials(string loginName, string appPassword, CancellationToken cancellationToken) =>
        await serviceProvider.GetRequiredService<IKeycloakClient>().WriteAttributes(
            new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { Constants.WebDavLoginNameAttribute, loginName },
                { Constants.WebDavPasswordAttribute, appPassword },
            },
            cancellationToken);

    private async Task<ResultBase> TryAuthorize(string loginName, string appPassword, CancellationToken cancellationToken)
    {
        var nextcloudContext = nextcloudContextAccessor.Value;
        // Resolved against the configured Url. With a Url ending in "/", login user1 gives that
        // Url plus "remote.php/dav/files/user1/"; without the trailing slash, the Url's last
        // segment is replaced. The final "/" keeps later relative paths inside the user folder.
        nextcloudContext.BaseAddress = new Uri(nextcloudOptionsAccessor.Value.Url, $"{DavFolderBaseUrl}/{loginName}/");
        nextcloudContext.LoginName = loginName;
        nextcloudContext.AppPassword = appPassword;

        var result = await serviceProvider.GetRequiredService<INextcloudClient>().IsAuthorized(cancellationToken);
        logger.LogInformation("Nextcloud authorization for {LoginName}: {Authorized}", loginName, result.IsSuccess);
        return result;
    }
}
