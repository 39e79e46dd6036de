/*
 * Drives the main window through sign-in: identity login through an embedded browser, then the
 * Nextcloud content login, with the pages steered by messenger messages.
 * CheckIdentityAuthorization tries a stored refresh token first and falls back to
 * AuthorizeIdentity, which hands an IdentityBrowser to the identity service. IdentityBrowser parks
 * the OIDC request on a TaskCompletionSource until Receive(BrowserNavigationStartingMessage) sees
 * the redirect to the end URL and completes it. CheckContentAuthorization runs after that and
 * drops the message handlers that only the login flows need. OnNavigatedTo must run first, because
 * it creates Cts and registers the handlers.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Duende.IdentityModel.OidcClient.Browser;
using BrowserOptions = Duende.IdentityModel.OidcClient.Browser.BrowserOptions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Claims;
using System.Text;
using System.Threading;
using Lorronix.Applications.Application;
using Lorronix.Applications.Content;
using Lorronix.Applications.Content.Nextcloud;
using Lorronix.Applications.Identity;
using Lorronix.Applications.Wpf.Content;
using Lorronix.Applications.Wpf.Identity;
using Lorronix.Applications.Wpf.WebView;
using Lorronix.Library.Browser;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Identity;
using Lorronix.Library.Identity.Identity;

namespace Lorronix.Applications.Wpf.ViewModels;

[ExcludeFromCodeCoverage]
public abstract partial class MainWindowBaseViewModel : MainWindowLightBaseViewModel, IDisposable, 
                                                IRecipient<BrowserNavigationStartingMessage>,
                                                IRecipient<BrowserNavigationCompletedMessage>,
                                                IRecipient<BrowserLinkRequestedMessage>,
                                                IRecipient<BrowserWebResourceRequestedMessage>,
                                                IRecipient<NextcloudAccountLoginMessage>,
                                                IRecipient<NextcloudAccountValidationAuthorizationResultMessage>
{
    /// <summary>
    /// Both are replaced on each AuthorizeIdentity call, and the navigation handler completes
    /// whichever TaskCompletionSource is current.
    /// </summary>
    private IdentityBrowser? _browser;
    private TaskCompletionSource<(BrowserResultType resultType, string? response)>? _browserTcs;
    /// <summary>
    /// Stays null until a login form post or a cookie check settles it, then keeps that answer for
    /// the lifetime of this instance.
    /// </summary>
    private bool? _identityRemembered;

    /// <summary>
    /// Page address for the embedded browser: set to the login start URL or a Nextcloud login URI,
    /// and put back to about:blank when a flow ends.
    /// </summary>
    [ObservableProperty]
    private Uri _uri = new("about:blank");

    /// <summary>
    /// True while a browser-driven login step is running; each place that clears it also calls
    /// RestoreCursorVisibility.
    /// </summary>
    [ObservableProperty]
    private bool _isAuthorizing;

    private readonly IBrowserLauncher _browserLauncher;
    protected readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
    private readonly IIdentityAccountValidator _identityAccountValidator;
    private readonly IIdentityService _identityService;
    private readonly IIdentityTokenStorage _identityTokenStorage;
    protected readonly IMessenger _messenger;
    private readonly INextcloudAccountValidator _nextcloudAccountValidator;
    private readonly IRefreshAccessTokenService _refreshAccessTokenService;
    private readonly IdentityContext _identityContext;

    protected abstract void OnIdentityAuthorized();

    protected abstract void OnContentAuthorized();

    /// <summary>
    /// Its token, not the caller's, is handed to the access-token refresh, so refreshing stops when
    /// the view is left or disposed.
    /// </summary>
    protected CancellationTokenSource? Cts { get; private set; }

    protected MainWindowBaseViewModel(IApplicationExitService applicationExitService,
                                      IBrowserLauncher browserLauncher,
                                      IBusyDialogService busyDialogService,
                                      IClaimsPrincipalProvider claimsPrincipalProvider,
                                      IDialogService dialogService,
                                      IHost host,
                                      IIdentityAccountValidator identityAccountValidator,
                                      IIdentityService identityService,
                                      IIdentityTokenStorage identityTokenStorage,
                                      IMessenger messenger,
                                      INextcloudAccountValidator nextcloudAccountValidator,
                                      IOptions<IdentityContext> identityContextAccessor,
                                      IRefreshAccessTokenService refreshAccessTokenService,
                                      IStringLocalizer stringLocalizer)
        : base(applicationExitService, busyDialogService, dialogService, host, stringLocalizer)
    {
        _browserLauncher = browserLauncher;
        _claimsPrincipalProvider = claimsPrincipalProvider;
        _identityAccountValidator = identityAccountValidator;
        _identityService = identityService;
        _identityTokenStorage = identityTokenStorage;
        _messenger = messenger;
        _nextcloudAccountValidator = nextcloudAccountValidator;
        _refreshAccessTokenService = refreshAccessTokenService;
        _identityContext = identityContextAccessor.Value;
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Unregistering comes first, so no message handler runs while the token source is torn
        // down.
        _messenger.UnregisterAll(this);

        Cts?.Cancel();
        // Cts is disposed and nulled here, so a later Dispose(bool) does not touch the disposed
        // source.
        Cts?.Dispose();
        Cts = null;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The source is created before registering, so handlers and CheckIdentityAuthorization
        // never see a null Cts after navigation.
        Cts = new CancellationTokenSource();

        _messenger.RegisterAll(this);
    }

    /// <summary>
    /// Returns true once an identity is usable, either from a silent refresh or from an interactive
    /// login, and then announces the logged-in state and calls OnIdentityAuthorized.
    /// </summary>
    protected async Task<bool> CheckIdentityAuthorization(CancellationToken cancellationToken)
    {
        bool result;

        if (await _identityAccountValidator.HasToValidate(cancellationToken))
        {
            result = await AuthorizeIdentity(cancellationToken);
        }
        else
        {
            // If the stored token was saved empty or the refresh fails, the code falls back to the
            // interactive login below.
            string? refreshToken = await _identityTokenStorage.Read(cancellationToken);
            var refreshAccessCodeResult = await _refreshAccessTokenService.RefreshAccessToken(refreshToken, cancellationToken);

            // This runs whether or not the refresh succeeded.
            _identityService.TriggerLoggedStateChanged();

            if (refreshAccessCodeResult.IsSuccess)
            {
                // Cts! assumes OnNavigatedTo has already run.
                _refreshAccessTokenService.Initialize(refreshAccessCodeResult.Value.RefreshToken, refreshAccessCodeResult.Value.ExpiresIn, Cts!.Token);

                result = true;       
            }
            else
            {
                result = await AuthorizeIdentity(cancellationToken);
            }
        }

        if (result)
        {
            _messenger.Send<IdentityLoggedStateChangedMessage>(new(true));
            OnIdentityAuthorized();
        }

        return result;
    }

    /// <summary>
    /// Runs the interactive OIDC login in the embedded browser and stores the refresh token; on
    /// failure it shows a dialog whose OK button exits the application.
    /// </summary>
    private async Task<bool> AuthorizeIdentity(CancellationToken cancellationToken)
    {
        IsAuthorizing = true;

        // Cookies are cleared so the login page starts without an earlier session.
        await _messenger.Send<BrowserDeleteCookiesMessage>(new());

        _browserTcs = new();
        _browser = new(_browserTcs);

        // The handler is attached before Login, so the start URL reaches Uri as soon as the client
        // calls InvokeAsync.
        _browser.OnBrowserOptionsReceived += options => Uri = new(options.StartUrl);

        // This awaits until the navigation handler completes _browserTcs with the redirect URL.
        var loginResultCode = await _identityService.Login(_browser, cancellationToken);

        if (loginResultCode is LoginResultCode.Ok)
        {
            // The real refresh token is persisted only when the user chose to be remembered;
            // otherwise an empty string overwrites the stored value.
            string refreshToken = await IsIdentityRemembered() ? _identityContext.RefreshToken! : string.Empty;

            await _identityTokenStorage.Write(refreshToken, cancellationToken);
        }

        IsAuthorizing = false;
        RestoreCursorVisibility();

        if (loginResultCode is LoginResultCode.Ok)
        {           
            return true;
        }
        
        await _dialogService.ShowPositiveDialog(_stringLocalizer.GetString("Identity_LoginTitle"), 
                                                _stringLocalizer.GetString("Identity_UnknownLoginError"), 
                                                _stringLocalizer.GetString("General_Ok"),
                                                _ => _applicationExitService.Exit());

        return false;
    }

    /// <summary>
    /// Prefers the rememberMe value captured from the login form post; if none was captured, it
    /// looks for the remember-me cookie through a messenger request.
    /// </summary>
    private async Task<bool> IsIdentityRemembered()
    {
        if (_identityRemembered is not null)
        {
            return _identityRemembered.Value;
        }

        IsAuthorizing = true;

        var cookies = await _messenger.Send<BrowserGetCookiesMessage>(new());

        IsAuthorizing = false;
        RestoreCursorVisibility();

        return cookies.Any(c => c.Key.Equals("KEYCLOAK_REMEMBER_ME", StringComparison.Ordinal));
    }

    /// <summary>
    /// Validates the Nextcloud account only when the validator asks for it, then always announces
    /// content as logged in and calls OnContentAuthorized.
    /// </summary>
    protected async Task CheckContentAuthorization(CancellationToken cancellationToken)
    {
        _busyDialogService.ShowBusyDialog(_stringLocalizer.GetString("General_LoadingApplication"));

        bool mustValidate = await _nextcloudAccountValidator.HasToValidate(cancellationToken);

        // The busy dialog is cleared before validation, because validation may drive the embedded
        // browser through NextcloudAccountLoginMessage.
        _busyDialogService.ClearDialog();

        if (mustValidate)
        {
            IsAuthorizing = true;

            await _messenger.Send<BrowserDeleteCookiesMessage>(new());
            await _nextcloudAccountValidator.Validate(cancellationToken);

            _messenger.Send<CloudContentLoggedStateChangedMessage>(new(true));

            IsAuthorizing = false;
            RestoreCursorVisibility();
        }
        else
        {
            _messenger.Send<CloudContentLoggedStateChangedMessage>(new(true));
        }

        // The login-only handlers are dropped here, while the navigation-completed, link and
        // web-resource handlers stay registered until OnNavigatedFrom.
        _messenger.Unregister<BrowserNavigationStartingMessage>(this);
        _messenger.Unregister<NextcloudAccountLoginMessage>(this);
        _messenger.Unregister<NextcloudAccountValidationAuthorizationResultMessage>(this);

        OnContentAuthorized();
    }

    /// <summary>
    /// Catches the OIDC redirect: an ordinal prefix match against BrowserOptions.EndUrl hands the
    /// full redirect URL back to the waiting InvokeAsync.
    /// </summary>
    public void Receive(BrowserNavigationStartingMessage message)
    {
        bool stop = false;

        if (_browser?.BrowserOptions is not null &&
            message.Uri.OriginalString.StartsWith(_browser.BrowserOptions.EndUrl, StringComparison.Ordinal))
        {
            stop = true;
            _browserTcs?.SetResult((BrowserResultType.Success, message.Uri.OriginalString));

            Uri = new("about:blank");
            IsAuthorizing = false;
            RestoreCursorVisibility();
        }

        // The reply is true only for the redirect, telling the sender to stop that navigation.
        message.Reply(stop);
    }

    /// <summary>
    /// On identity pages it injects CSS that hides the input::-ms-reveal password button; on realm
    /// pages it fills the username field read-only when the current principal has a user name.
    /// </summary>
    public void Receive(BrowserNavigationCompletedMessage message)
    {
        if (message.Uri.OriginalString.Contains("/identity/", StringComparison.Ordinal))
        {
            _messenger.Send<BrowserRunScriptMessage>(new("var css = 'input::-ms-reveal { display: none; }',\n" +
                                                         "    head = document.head || document.getElementsByTagName('head')[0],\n" +
                                                         "    style = document.createElement('style');\n\n" +
                                                         "head.appendChild(style);\n" +
                                                         "\n" +
                                                         "style.type = 'text/css';\n" +
                                                         "style.appendChild(document.createTextNode(css));"));
        }

        if (message.Uri.OriginalString.Contains("/identity/realms/lorronix", StringComparison.Ordinal) &&
            _claimsPrincipalProvider.ClaimsPrincipal.GetUserName() is not null)
        {
            string functionCall = "var userElement = document.getElementById(\"username\");\n\n" +
                                  "userElement.readOnly = true;\n" +
                                  $"userElement.value = \"{System.Web.HttpUtility.JavaScriptStringEncode(_claimsPrincipalProvider.ClaimsPrincipal.GetUserName())}\";";

            _messenger.Send<BrowserRunScriptMessage>(new(functionCall));
        }
    }

    public void Receive(BrowserLinkRequestedMessage message)
    {
        _browserLauncher.Open(message.Uri);
    }

    /// <summary>
    /// Reads the rememberMe field from the POST body of the realm's authenticate action, once per
    /// instance.
    /// </summary>
    public void Receive(BrowserWebResourceRequestedMessage message)
    {
        if (message.RequestUri.OriginalString.Contains("/identity/realms/lorronix/login-actions/authenticate", StringComparison.Ordinal) &&
            message.RequestMethod.Equals("POST", StringComparison.Ordinal))
        {
            // Only the first captured post counts.
            if (_identityRemembered is not null)
            {
                return;
            }

            using var stream = new MemoryStream();

            message.RequestContent!.CopyTo(stream);

            string postedParameter = Encoding.UTF8.GetString(stream.ToArray());
            // The body is parsed as form data, and only "on" counts as remembered; for example
            // "username=a&rememberMe=on" gives true and "username=a" gives false.
            string value = System.Web.HttpUtility.ParseQueryString(postedParameter).Get("rememberMe")!;
            _identityRemembered = !string.IsNullOrEmpty(value) && value.Equals("on", StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// A Nextcloud login step sends the embedded browser to its URI.
    /// </summary>
    public void Receive(NextcloudAccountLoginMessage message)
    {
        Uri = message.Uri;
    }

    public void Receive(NextcloudAccountValidationAuthorizationResultMessage message)
    {
        Uri = new("about:blank");
    }

    #region IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Does the same cancel, dispose and null steps as OnNavigatedFrom, so the two calls can come
    /// in either order.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Cts?.Cancel();
            Cts?.Dispose();
            Cts = null;
        }
    }

    #endregion


    #region Native methods

    [LibraryImport("user32.dll")]
    private static partial int ShowCursor([MarshalAs(UnmanagedType.Bool)] bool bShow);

    #endregion

    #region Private methods

    /// <summary>
    /// Clears any WPF override cursor and calls ShowCursor(true), which increments the system
    /// cursor display count.
    /// </summary>
    private static void RestoreCursorVisibility()
    {
        System.Windows.Input.Mouse.OverrideCursor = null!;
        ShowCursor(true);
    }

    #endregion


    #region IdentityBrowser

    /// <summary>
    /// Lets the OIDC client use the embedded web view: InvokeAsync publishes the options and then
    /// waits on the shared TaskCompletionSource rather than opening a window.
    /// </summary>
    private sealed class IdentityBrowser : IBrowser
    {
        private readonly TaskCompletionSource<(BrowserResultType resultType, string? response)> _tcs;

        public BrowserOptions? BrowserOptions { get; private set; }

        /// <summary>
        /// The default is a no-op delegate, so InvokeAsync can call it even when nothing
        /// subscribed.
        /// </summary>
        public Action<BrowserOptions> OnBrowserOptionsReceived = _ => { };

        public IdentityBrowser(TaskCompletionSource<(BrowserResultType resultType, string? response)> tcs)
        {
            _tcs = tcs;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options,
                                                     CancellationToken cancellationToken = default)
        {
            BrowserOptions = options;

            OnBrowserOptionsReceived(BrowserOptions);

            // Completes only when Receive(BrowserNavigationStartingMessage) sets the result.
            var (resultType, response) = await _tcs.Task;

            return new BrowserResult
            {
                ResultType = resultType,
                Response = response
            };
        }
    }

    #endregion
}
