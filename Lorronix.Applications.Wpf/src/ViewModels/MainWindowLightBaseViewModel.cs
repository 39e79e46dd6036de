/*
 * Gives main windows their window commands: minimize, confirmed exit, and a shutdown that
 * intercepts the first close request. That shutdown stops and disposes the host, restarts the
 * process if a restart was requested, and then forces the application to exit. Derived classes
 * provide the navigation callbacks and can hook the moment the host stop starts.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Application;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Processes;

namespace Lorronix.Applications.Wpf.ViewModels;

[ExcludeFromCodeCoverage]
public abstract partial class MainWindowLightBaseViewModel : ObservableObject,
                                                     INavigationAware
{
    /// <summary>
    /// Static, so it is shared by all instances: the second close request passes through and lets
    /// the window close.
    /// </summary>
    private static bool s_alreadyClosing;

    [RelayCommand]
    private static void Minimize()
    {
        System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Minimized;
    }

    [RelayCommand]
    private async Task Exit()
    {
        await _dialogService.ShowPositiveNegativeDialog(_stringLocalizer.GetString("General_ApplicationExitConfirmationTitle"),
                                                        _stringLocalizer.GetString("General_ApplicationExitConfirmationMessage"),
                                                        _stringLocalizer.GetString("General_Yes"),
                                                        _stringLocalizer.GetString("General_No"),
                                                        (dialogResult) =>
                                                        {
                                                            if (dialogResult.Result is ButtonResult.OK)
                                                            {
                                                                _applicationExitService.Exit();
                                                            }
                                                        });
    }

    [RelayCommand]
    private async Task Closing(CancelEventArgs e)
    {
        if (s_alreadyClosing)
        {
            return;
        }

        SetAlreadyClosing();

        e.Cancel = true;

        if (_busyDialogService.IsVisible)
        {
            _busyDialogService.ClearDialog();
        }

        // The services are resolved now, before the host they come from is disposed.
        var environmentProvider = _host.Services.GetRequiredService<IEnvironmentProvider>();
        var processFactory = _host.Services.GetRequiredService<IProcessFactory>();
        var applicationRestartService = _host.Services.GetRequiredService<IApplicationRestartService>();

        await _busyDialogService.ShowBusyDialog(async () =>
        {
            // Lets derived classes act on the UI thread before the host stops.
            HostStopStarted();

            // Stop and dispose run on a pool thread, so the busy dialog stays responsive; any
            // exception is swallowed so exit still happens.
            await Task.Run(async () =>
            {
                try
                {
                    await _host.StopAsync(CancellationToken.None);

                    // Async disposal is used when the host supports it, with synchronous Dispose
                    // as the fallback.
                    if (_host is IAsyncDisposable disposable)
                    {
                        await disposable.DisposeAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        _host.Dispose();
                    }
                }
                catch { }
            }, CancellationToken.None);
        }, _stringLocalizer.GetString("General_ClosingApplication"), CancellationToken.None);

        if (applicationRestartService.RestartRequested)
        {
            // The restart starts the current process path again before this instance exits.
            processFactory.Create(environmentProvider.ProcessPath, string.Empty, false, true).Start();
        }

        _applicationExitService.ForceExit();
    }

    protected readonly IApplicationExitService _applicationExitService;
    protected readonly IBusyDialogService _busyDialogService;
    protected readonly IDialogService _dialogService;
    private readonly IHost _host;
    protected readonly IStringLocalizer _stringLocalizer;

    protected MainWindowLightBaseViewModel(IApplicationExitService applicationExitService,
                                           IBusyDialogService busyDialogService,
                                           IDialogService dialogService,
                                           IHost host,
                                           IStringLocalizer stringLocalizer)
    {
        _applicationExitService = applicationExitService;
        _busyDialogService = busyDialogService;
        _dialogService = dialogService;
        _host = host;
        _stringLocalizer = stringLocalizer;
    }

    private static void SetAlreadyClosing()
    {
        s_alreadyClosing = true;
    }

    public abstract void OnNavigatedFrom(NavigationContext navigationContext);

    public abstract void OnNavigatedTo(NavigationContext navigationContext);

    /// <summary>
    /// Always true, so Prism reuses the existing instance on navigation instead of creating a new
    /// one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    protected virtual void HostStopStarted()
    {

    }
}
