/*
 * Contract for the session layer: login by browser or by password, browser logout and token
 * validation, reported as plain result codes or a boolean. IsLoggedIn exposes the current state,
 * with LoggedStateChanged as its event.
 */
using Duende.IdentityModel.OidcClient.Browser;
using Lorronix.Library.Identity.Events;

namespace Lorronix.Library.Identity;

using System;
using System.Threading;
using System.Threading.Tasks;

public interface IIdentityService
{
    public bool IsLoggedIn { get; }
    public event EventHandler<LoggedStateChangedEventArgs>? LoggedStateChanged;

    Task<LoginResultCode> Login(IBrowser browser, CancellationToken cancellationToken);
    Task<LoginResultCode> Login(string username, string password, CancellationToken cancellationToken);
    Task<LogoutResultCode> Logout(IBrowser browser, CancellationToken cancellationToken);
    Task<bool> ValidateToken(string token, CancellationToken cancellationToken);

    void TriggerLoggedStateChanged();
}
