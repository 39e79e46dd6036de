/*
 * Backs the identity menu. It shows the signed-in user's initials, name and organization, opens
 * the portal and account pages in a browser, and asks for confirmation before logging out. Login
 * state comes in two ways: the identity service's LoggedStateChanged event sets the identity flag
 * and reloads user details from the current claims principal, while messenger messages set the
 * identity and cloud-content flags. Logout is allowed only while both flags are true, and a
 * confirmed dialog navigates the main region to the logout view.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

using Prism.Regions;
using Prism.Services.Dialogs;

using Lorronix.Applications.Wpf.Content;
using Lorronix.Library.Browser;
using Lorronix.Library.Identity;
using Lorronix.Library.Identity.Events;
using Lorronix.Library.Identity.Identity;

namespace Lorronix.Applications.Wpf.Identity.ViewModels;

[ExcludeFromCodeCoverage (Justification = "Provides view logic only. Exception logic is ensured through logging service and all constants are well defined.")]
public partial class IdentityMenuViewModel : ObservableObject, IRecipient<CloudContentLoggedStateChangedMessage>, IRecipient<IdentityLoggedStateChangedMessage>
{
    readonly IBrowserLauncher _browserLauncher;
    readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
    readonly IDialogService _dialogService;
    /// <summary>
    /// Stays null when no identity service is passed; in that case nothing subscribes to
    /// LoggedStateChanged, so the user fields keep their empty start values.
    /// </summary>
    readonly IIdentityService? _identityService;
    readonly IRegionManager _regionManager;
    readonly IStringLocalizer _stringLocalizer;
    /// <summary>
    /// Resolved from the identity URL plus the relative account endpoint using standard Uri rules,
    /// so a base without a trailing slash has its last segment replaced.
    /// </summary>
    readonly Uri? _accountUri;
    readonly Uri? _portalUri;

    /// <summary>
    /// Each change of either login flag raises CanExecuteChanged on LogoutCommand, so bound
    /// controls query CanLogout again.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor (nameof (LogoutCommand))]
    bool _isIdentityLoggedIn;

    [ObservableProperty, NotifyCanExecuteChangedFor (nameof (LogoutCommand))]
    bool _isContentLoggedIn;

    /// <summary>
    /// The three user fields start as empty strings and are refreshed only by LoggedStateChanged,
    /// not by messenger messages.
    /// </summary>
    [ObservableProperty] string _userInitials;

    [ObservableProperty] string _userName;

    [ObservableProperty] string _userOrganizationName;

    public IdentityMenuViewModel (IBrowserLauncher browserLauncher,
                                  IClaimsPrincipalProvider claimsPrincipalProvider,
                                  IDialogService dialogService,
                                  IIdentityService identityService,
                                  IMessenger messenger,
                                  IOptions<Lorronix.Library.Identity.IdentityOptions> identityOptionsAccessor,
                                  IOptions<IdentityMenuOptions> identityMenuOptionsAccessor,
                                  IRegionManager regionManager,
                                  IStringLocalizer stringLocalizer)
    {
        _browserLauncher = browserLauncher;
        _claimsPrincipalProvider = claimsPrincipalProvider;
        _dialogService = dialogService;
        _regionManager = regionManager;
        _stringLocalizer = stringLocalizer;

        if (identityService is not null)
        {
            _identityService = identityService;
            identityService.LoggedStateChanged += LoggedStateChanged;
        }
        else _identityService = null;

        // Both URIs are set together, or both stay null if either accessor is missing.
        if (identityOptionsAccessor is not null && identityMenuOptionsAccessor is not null)
        {
            _accountUri = new Uri (identityOptionsAccessor.Value.Url, identityMenuOptionsAccessor.Value.AccountEndpoint);
            _portalUri = identityMenuOptionsAccessor.Value.PortalUrl;
        }
        else
        {
            _accountUri = null;
            _portalUri = null;
        }

        UserInitials = string.Empty;
        UserName = string.Empty;
        UserOrganizationName = string.Empty;

        // RegisterAll subscribes this instance for every IRecipient interface it implements, so
        // both Receive overloads get their messages.
        if (messenger is not null)
            messenger.RegisterAll (this);
    }

    [RelayCommand]
    void OpenPortal()
    {
        // Opens a new Uri built from the absolute form of the configured portal URL.
        _browserLauncher.Open (new Uri(_portalUri!.AbsoluteUri));
    }

    [RelayCommand]
    void OpenProfile()
    {
        _browserLauncher.Open (_accountUri);
    }

    /// <summary>
    /// Both sources must report logged in. If identity is true but content is false, logout stays
    /// disabled.
    /// </summary>
    bool CanLogout() => IsIdentityLoggedIn && IsContentLoggedIn;

    /// <summary>
    /// The dialog returns through the OnLogoutDialogResult callback, not through the awaited task.
    /// </summary>
    [RelayCommand (CanExecute = nameof (CanLogout))]
    async Task Logout() =>
        await _dialogService.ShowPositiveNegativeDialog (_stringLocalizer.GetString ("Identity_LogoutTitle"),
                                                         _stringLocalizer.GetString ("Identity_LogoutLabel"),
                                                         _stringLocalizer.GetString ("General_Ok"),
                                                         _stringLocalizer.GetString ("General_Cancel"),
                                                         OnLogoutDialogResult);

    void OnLogoutDialogResult (IDialogResult dialogResult)
    {
        // Cancel, or any result other than OK, leaves navigation unchanged.
        if (dialogResult.Result == ButtonResult.OK)
        {
            _regionManager.RequestNavigate ("MainRegion", "LogoutViewName");
        }
    }

    void LoggedStateChanged (Object? sender, LoggedStateChangedEventArgs e)
    {
        // The event carries only the flag, so the user details are read again from the provider's
        // current principal on both login and logout.
        IsIdentityLoggedIn = e.LoggedIn;
        UserInitials = _claimsPrincipalProvider.ClaimsPrincipal.GetInitials();
        UserName = _claimsPrincipalProvider.ClaimsPrincipal.GetDisplayName();
        UserOrganizationName = _claimsPrincipalProvider.ClaimsPrincipal.GetOrganizationName()!;
    }

    /// <summary>
    /// Updates only the identity flag. User details change only when the service event fires.
    /// </summary>
    public void Receive (IdentityLoggedStateChangedMessage message) => IsIdentityLoggedIn = message.IsLoggedIn;

    public void Receive (CloudContentLoggedStateChangedMessage message) => IsContentLoggedIn = message.IsLoggedIn;
}
