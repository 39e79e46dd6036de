using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Duende.IdentityModel.OidcClient.Browser;
using BrowserOptions = Duende.IdentityModel.OidcClient.Browser.BrowserOptions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Regions;
using Lorronix.Applications.Application;
using Lorronix.Applications.Identity;
using Lorronix.Applications.Wpf.Content;
using Lorronix.Applications.Wpf.WebView;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Identity;

namespace Lorronix.Applications.Wpf.Identity.ViewModels;

/// <summary>
/// Exposes properties for logout related information.
/// </summary>
/// <param name="applicationExitService">
/// Used to control the application exit.
/// </param>
/// <param name="busyDialogService">
/// Used to control the application busy status.
/// </param>
/// <param name="identityService">
/// The service used to interact with the user identity server.
/// </param>
/// <param name="identityTokenStorage">
/// Handles identity tokens persistence.
/// </param>
/// <param name="logger">
/// Used to log any diagnostic information.
/// </param>
/// <param name="messenger">
/// Receives and sends messages.
/// </param>
/// <param name="nextcloudService">
/// Handles content related actions.
/// </param>
/// <param name="stringLocalizer">
/// The string localizer service.
/// </param>
[ExcludeFromCodeCoverage]
public partial class LogoutViewModel(IApplicationExitService applicationExitService, IBusyDialogService busyDialogService,
    IIdentityService identityService, IIdentityTokenStorage identityTokenStorage, ILogger<LogoutViewModel> logger,
    IMessenger messenger, INextcloudService nextcloudService, IStringLocalizer stringLocalizer) : ObservableObject,
    INavigationAware, IRecipient<BrowserNavigationStartingMessage>
{
    /// <summary>
    /// Receives and sends messages.
    /// </summary>
    protected readonly IMessenger _messenger = messenger;

    /// <summary>
    /// Created per navigation in OnNavigatedTo and cancelled and disposed in OnNavigatedFrom, so
    /// the logout call stops when the view is left.
    /// </summary>
    private CancellationTokenSource? _cts;
    private IdentityBrowser? _browser;
    /// <summary>
    /// Completed only from Receive when navigation reaches the end URL; until then
    /// IdentityBrowser.InvokeAsync and the logout call stay pending.
    /// </summary>
    private TaskCompletionSource<(BrowserResultType ResultType, string Response)>? _browserTcs;

    /// <summary>
    /// Gets or sets the browser uri.
    /// </summary>
    [ObservableProperty]
    public partial Uri Uri { get; set; } = new Uri("about:blank");

    /// <summary>
    /// Gets or sets doing logout flag.
    /// </summary>
    [ObservableProperty]
    public partial bool IsDoingLogout { get; set; }

    /// <inheritdoc />
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    /// <inheritdoc />
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Unregistering first stops late navigation messages from completing the browser result
        // after the view is gone.
        _messenger.UnregisterAll(this);

        _cts?.Cancel();
        _cts?.Dispose();
    }

    /// <inheritdoc />
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // A new source each visit, since the previous one was disposed on navigating away.
        _cts = new CancellationTokenSource();

        // Registration must happen before the logout starts, or the end-URL navigation message
        // could arrive with no recipient.
        _messenger.RegisterAll(this);

        // A fresh completion source and browser per visit, because a completion source can be
        // completed only once.
        _browserTcs = new TaskCompletionSource<(BrowserResultType ResultType, string Response)>();
        _browser = new IdentityBrowser(_browserTcs);
        _browser.OnBrowserOptionsReceived += OnBrowserOptionsReceived;

        ShowBusyDialog();

        try
        {
            // Credential clearing runs with no token, so leaving the view does not interrupt it; a
            // failure here is logged and the identity logout still proceeds.
            await nextcloudService.ClearCredentials(CancellationToken.None);

            _messenger.Send(new CloudContentLoggedStateChangedMessage(false));
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Unhandled error");
        }

        // Resolves only after the browser result is set, which happens when the embedded browser
        // navigates to the end URL.
        LogoutResultCode result = await identityService.Logout(_browser, _cts.Token);

        // On any other result the busy dialog stays shown and the application keeps running.
        if (result == LogoutResultCode.Ok)
        {
            // Tokens are deleted only after the server confirmed the logout, so a failed logout
            // leaves the stored session intact.
            await identityTokenStorage.Delete(CancellationToken.None);

            _messenger.Send(new IdentityLoggedStateChangedMessage(false));

            ClearBusyDialog();

            // Exit is the last step so the logged-out messages are sent before shutdown.
            applicationExitService.Exit();
        }
    }

    /// <summary>
    /// Runs from IdentityBrowser.InvokeAsync, before the logout call awaits the browser result.
    /// </summary>
    private async void OnBrowserOptionsReceived(BrowserOptions browserOptions)
    {
        IsDoingLogout = true;

        // Cookies are cleared before the start URL is set, so the sign-out page does not load with
        // old cookies.
        await _messenger.Send(new BrowserDeleteCookiesMessage());

        Uri = new Uri(browserOptions.StartUrl);
    }

    /// <summary>
    /// Receives a message whenever the content navigation process starts.
    /// </summary>
    /// <param name="message">
    /// The <see cref="BrowserNavigationStartingMessage" /> received message.
    /// </param>
    public void Receive(BrowserNavigationStartingMessage message)
    {
        // Replying false lets other navigations continue; true marks the end URL as handled here.
        Boolean isMatch = false;

        var endUrl = _browser?.BrowserOptions?.EndUrl;
        var isNotEmpty = !string.IsNullOrEmpty(endUrl);

        // Ordinal prefix match, so the end URL with any appended query still counts, e.g. end URL
        // "x/cb" matches "x/cb?state=1".
        if (endUrl is not null && isNotEmpty && message.Uri.OriginalString.StartsWith(endUrl, StringComparison.Ordinal))
        {
            isMatch = true;

            // Throws if the result was already set, so a second matching navigation in the same
            // visit is not expected.
            _browserTcs?.SetResult((BrowserResultType.Success, message.Uri.OriginalString));

            // Blanking the browser keeps the end URL from being shown.
            Uri = new Uri("about:blank");
            IsDoingLogout = false;

            RestoreCursorVisibility();
        }

        message.Reply(isMatch);
    }

    /// <summary>
    /// Shows a busy dialog.
    /// </summary>
    protected virtual void ShowBusyDialog() => busyDialogService.ShowBusyDialog(stringLocalizer.GetString("General_LogoutApplication"));

    /// <summary>
    /// Removes the current busy dialog.
    /// </summary>
    protected virtual void ClearBusyDialog() => busyDialogService.ClearDialog();

    private static void RestoreCursorVisibility()
    {
        // Clears any WPF override cursor first; ShowCursor then raises the Win32 display counter
        // so the cursor becomes visible again.
        Mouse.OverrideCursor = null;

        ShowCursor(true);
    }

    [LibraryImport("user32.dll")]
    private static partial int ShowCursor([MarshalAs(UnmanagedType.Bool)] bool bShow);

    /// <summary>
    /// Handles an application level identity browser interaction.
    /// </summary>
    /// <param name="tcs">
    /// Used to return an operation result.
    /// </param>
    [ExcludeFromCodeCoverage]
    private sealed class IdentityBrowser(TaskCompletionSource<(BrowserResultType ResultType, string Response)> tcs) : IBrowser
    {
        /// <summary>
        /// Gets the received browser options.
        /// </summary>
        public BrowserOptions? BrowserOptions { get; private set; }

        /// <summary>
        /// Notifies that <see cref="BrowserOptions" /> has been set.
        /// </summary>
        public Action<BrowserOptions> OnBrowserOptionsReceived = _ => { };

        /// <inheritdoc />
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // Stored so Receive can compare navigations against the end URL.
            BrowserOptions = options;

            OnBrowserOptionsReceived(BrowserOptions);

            (BrowserResultType resultType, string response) = await tcs.Task;

            // The response is the full end URL the browser navigated to, handed back to the logout
            // call.
            return new BrowserResult
            {
                ResultType = resultType,
                Response = response
            };
        }
    }
}
