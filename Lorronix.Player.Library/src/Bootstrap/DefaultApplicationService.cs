/*
 * Drives application startup: Start initializes the session and play services, shows the Login
 * dialog and waits on a TaskCompletionSource that the dialog callback completes. On OK it shows a
 * busy dialog and loops until the cloud content service is authorized, prompting with an
 * account-required dialog each time it is not. Once authorized it starts the server launcher and
 * raises OnNavigatedTo on the main window. Choosing Exit or Cancel in either dialog calls the exit
 * service. An exception on the OK path faults the source, so it is rethrown from Start.
 */
using Microsoft.Extensions.Localization;
using Prism.Common;
using Prism.Regions;
using Prism.Services.Dialogs;
using Lorronix.Applications.Application;
using Lorronix.Library.Content;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Library.Sessions;

namespace Lorronix.Player.Library.Bootstrap;

internal sealed class DefaultApplicationService : IApplicationService
{
    private readonly ISessionConsumerService _sessionService;
    private readonly IPlayService _playService;
    private readonly IDialogService _dialogService;
    private readonly IApplicationExitService _applicationExitService;
    private readonly IServerLauncherService _serverLauncherService;
    private readonly IBusyDialogService _busyDialogService;
    private readonly ICloudContentService _cloudContentService;
    private readonly IStringLocalizer _stringLocalizer;

    public DefaultApplicationService(IApplicationExitService applicationExitService,
        IServerLauncherService serverLauncherService,
        ISessionConsumerService sessionService, IPlayService playService, IDialogService dialogService,
        IBusyDialogService busyDialogService, ICloudContentService cloudContentService,
        IStringLocalizer stringLocalizer)
    {
        _applicationExitService = applicationExitService;
        _serverLauncherService = serverLauncherService;
        _sessionService = sessionService;
        _playService = playService;
        _dialogService = dialogService;
        _busyDialogService = busyDialogService;
        _cloudContentService = cloudContentService;
        _stringLocalizer = stringLocalizer;
    }

    public async Task Start(CancellationToken cancellationToken)
    {
        // Runs before the Login dialog appears, so both services are initialized even when the
        // user then cancels.
        InitServices();

        // Start does not finish until the login dialog callback completes this source; it gets
        // true only once the user is authorized and the server has started, otherwise false; it
        // faults if authorization or server start throws.
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        _dialogService.Show("Login", async dialogResult =>
        {
            // Only OK and Cancel complete the source; any other ButtonResult leaves Start waiting.
            switch (dialogResult.Result)
            {
                case ButtonResult.OK:
                    {
                        try
                        {
                        _busyDialogService.ShowBusyDialog(_stringLocalizer.GetString("General_LoadingApplication"));

                        // Returns false only when the token is cancelled between account prompts;
                        // otherwise it loops until authorized.
                        bool authorized = await WaitForContentServiceAuthorization(cancellationToken);

                        if (authorized)
                        {
                            await StartServices(cancellationToken);

                            // Invokes OnNavigatedTo with a null context on the main window and its
                            // view model wherever they implement INavigationAware, after the
                            // server has started.
                            MvvmHelpers.ViewAndViewModelAction<INavigationAware>(System.Windows.Application.Current?.MainWindow, n =>
                               n.OnNavigatedTo(null)
                               );

                            tcs.SetResult(true);
                        }
                        else
                        {
                            tcs.SetResult(false);
                        }

                        _busyDialogService.ClearDialog();
                        }
                        catch (Exception ex)
                        {
                            _busyDialogService.ClearDialog();
                            // TrySetException rather than SetException because the result may
                            // already be set when ClearDialog throws after SetResult.
                            tcs.TrySetException(ex);
                        }

                        break;
                    }
                case ButtonResult.Cancel:
                    {
                        Shutdown();

                        // Start then completes normally; the false result is discarded, so callers
                        // see the same outcome as a failed authorization.
                        tcs.SetResult(false);

                        break;
                    }
            }
        });

        _ = await tcs.Task;
    }

    private void InitServices()
    {
        _sessionService.Init();
        _playService.Init();
    }

    private async Task StartServices(CancellationToken cancellationToken) => await _serverLauncherService.Start(cancellationToken);

    private void Shutdown() => _applicationExitService.Exit();

    private async Task<bool> WaitForContentServiceAuthorization(CancellationToken cancellationToken)
    {
        bool authorized = await _cloudContentService.IsAuthorized(cancellationToken);

        // Cancellation is checked only before each prompt; a prompt already shown still waits for
        // the user.
        while (!authorized)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            // Each pass shows the account-required dialog again until it reports success.
            authorized = await ShowLorronixPortalAccountRequiredDialog(cancellationToken);
        }

        return true;
    }

    private async Task<bool> ShowLorronixPortalAccountRequiredDialog(CancellationToken cancellationToken)
    {
        // Completed from the dialog callback once Authorize returns or the user exits; the method
        // returns only after that.
        var tcs = new TaskCompletionSource<CloudContentAuthorizationResult?>();

        await _dialogService.ShowPositiveNegativeDialog(_stringLocalizer.GetString("General_LorronixPortalAccountRequired"), _stringLocalizer.GetString("General_WebBrowserWarning"), _stringLocalizer.GetString("General_Continue"), _stringLocalizer.GetString("General_Exit"), async dialogResult =>
        {
            switch (dialogResult.Result)
            {
                case ButtonResult.OK:
                    {
                        _busyDialogService.ShowBusyDialog(_stringLocalizer.GetString("General_WaitingAuthorization"));

                        var result = await _cloudContentService.Authorize(cancellationToken);

                        _busyDialogService.ClearDialog();

                        tcs.SetResult(result);

                        break;
                    }
                case ButtonResult.Cancel:
                    {
                        // Exit requests shutdown; the null result then makes this method return
                        // false.
                        Shutdown();

                        tcs.SetResult(null);

                        break;
                    }
            }
        }
        );

        var result = await tcs.Task;

        // Authorization counts as successful only for the None result: a null from Exit or any
        // other enum value gives false and another loop pass.
        return result == CloudContentAuthorizationResult.None;
    }
}
