/*
 * Manages one login session on top of IAuthClient. Login posts the credentials, stores the
 * returned tokens in the shared IdentityContext, builds UserInfo from token claims, starts the
 * background refresh loop of IRefreshAccessTokenService and raises LoggedStateChanged. Each
 * successful refresh raises an event that rebuilds UserInfo. Attribute reads and writes go
 * straight to a freshly resolved IAuthClient, and Dispose cancels the refresh loop.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity.Events;
using Lorronix.Library.Identity.Keycloak.DataModel;

namespace Lorronix.Library.Identity.Keycloak;

internal sealed class IdentityService : IIdentityService, IDisposable
{
    /// <summary>
    /// Compared exactly with the error description of a failed login to return NotFullySetup
    /// instead of InvalidCredentials.
    /// </summary>
    internal const string LoginErrorNorFullySetupDescription = "Account is not fully set up";

    private readonly IServiceProvider _serviceProvider;
    private readonly IIdentityAttributeProvider _identityAttributeProvider;
    private readonly IRefreshAccessTokenService _refreshAccessTokenService;
    private readonly ILogger<IdentityService> _logger;

    private readonly IdentityContext _identityContext;

    /// <summary>
    /// Linked to the token passed to Login; cancelling it stops the refresh loop, and it is set to
    /// null when Dispose or the general error path cancels it.
    /// </summary>
    private CancellationTokenSource? _cts;

    public bool IsLoggedIn { get; private set; }

    public UserInfo? UserInfo { get; private set; }

    /// <inheritdoc />
    public event EventHandler<LoggedStateChangedEventArgs> LoggedStateChanged = delegate { };

    public IdentityService(IServiceProvider serviceProvider, IIdentityAttributeProvider identityAttributeProvider, IRefreshAccessTokenService refreshAccessTokenService, ILogger<IdentityService> logger, IOptions<IdentityContext> identityContextAccessor)
    {
        this._serviceProvider = serviceProvider;
        this._identityAttributeProvider = identityAttributeProvider;
        this._refreshAccessTokenService = refreshAccessTokenService;
        this._logger = logger;
        this._identityContext = identityContextAccessor.Value;

        // Keeps UserInfo in step with each refreshed token.
        this._refreshAccessTokenService.OnAccessTokenRefreshed += (sender, e) =>
        {
            this.UpdateIdentityContextData();
        };
    }

    /// <inheritdoc />
    public async Task<LoginResultCode> Login(string username, string password, CancellationToken cancellationToken)
    {
        try
        {
            // Resolved from the container on each call rather than held in a field.
            var authClient = this._serviceProvider.GetRequiredService<IAuthClient>();

            var loginResponse = await authClient.Login(username, password, cancellationToken);

            // An error in the reply body leaves IsLoggedIn and the tokens unchanged and is
            // reported as a result code rather than thrown.
            if (!String.IsNullOrEmpty(loginResponse.Error))
            {
                return loginResponse.ErrorDescription == LoginErrorNorFullySetupDescription
                    ? LoginResultCode.NotFullySetup
                    : LoginResultCode.InvalidCredentials;
            }

            this._identityContext.AccessToken = loginResponse.AccessToken;
            this._identityContext.RefreshToken = loginResponse.RefreshToken;

            // Set user info

            this.UpdateIdentityContextData();

            // Start session timeout

            this._cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The refresh loop waits half of ExpiresIn before its first refresh, e.g. 300 seconds
            // gives 150; because the source is linked, cancelling the Login token later also ends
            // the loop.
            this._refreshAccessTokenService.Initialize(loginResponse.RefreshToken, loginResponse.ExpiresIn, this._cts.Token);

            this.IsLoggedIn = true;
            this.LoggedStateChanged?.Invoke(this, new LoggedStateChangedEventArgs(this.IsLoggedIn));

            return LoginResultCode.Ok;
        }
        catch (HttpRequestException httpRequestException)
        {
            // A failing discovery or network error surfaces here as HttpRequestException and is
            // reported as ConnectionError.
            this._logger.LogError(httpRequestException, "Connection error");
            return LoginResultCode.ConnectionError;
        }
        catch (Exception exception)
        {
            // Any other failure, including one after the refresh loop started, cancels that loop
            // so that no refresh runs for a login reported as failed.
            this._cts?.Cancel();
            this._cts = null;

            this._logger.LogError(exception, "Unhandled error");

            return LoginResultCode.OtherError;
        }
    }

    /// <summary>
    /// Each property is null when the attribute provider holds no token or the claim is missing.
    /// </summary>
    private void UpdateIdentityContextData()
    {
        this.UserInfo = new UserInfo
        {
            Id = this._identityAttributeProvider.GetAttribute<string>("sub"),
            UserName = this._identityAttributeProvider.GetAttribute<string>("preferred_username"),
            Name = this._identityAttributeProvider.GetAttribute<string>("given_name"),
            LastName = this._identityAttributeProvider.GetAttribute<string>("family_name"),
            Organization = this._identityAttributeProvider.GetAttribute<string>("organization")
        };
    }

    /// <inheritdoc />
    public async Task<IDictionary<string, string>> ReadAttributes(IEnumerable<string> attributeNames, CancellationToken cancellationToken)
    {
        IAuthClient authClient = this._serviceProvider.GetRequiredService<IAuthClient>();

        return await authClient.ReadAttributes(attributeNames, cancellationToken);
    }

    /// <inheritdoc />
    public async Task WriteAttributes(IDictionary<string, string> attributes, CancellationToken cancellationToken)
    {
        IAuthClient authClient = this._serviceProvider.GetRequiredService<IAuthClient>();

        await authClient.WriteAttributes(attributes, cancellationToken);
    }

    public void Dispose()
    {
        // Stops the background refresh of the current session, if there is one.
        this._cts?.Cancel();
        this._cts = null;
    }
}
