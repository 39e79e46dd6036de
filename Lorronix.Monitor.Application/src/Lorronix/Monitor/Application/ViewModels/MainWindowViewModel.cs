/*
 * In the Development environment only, typing S in the main window starts or stops the networking
 * server, switching on each press. Navigating to the view logs the key, waits for the main region
 * to exist, then attaches a text input handler to the main window. Each time the handler runs, it
 * resolves the server from the container and records in a flag whether the server is running.
 * Errors from starting or stopping are logged as critical and not rethrown.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Hosting;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Lorronix.Library.Dialogs;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Application;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Monitor.Library.Configuration;
using Lorronix.Monitor.Networking;
using Microsoft.Extensions.Localization;


namespace Lorronix.Monitor.Application.ViewModels;


public partial class MainWindowViewModel : Lorronix.Applications.Wpf.ViewModels.MainWindowLightBaseViewModel
{
    #region Constants
    /// <summary>
    /// Compared ordinally with the typed text, so an uppercase "S" typed with Shift or Caps Lock
    /// does not match.
    /// </summary>
    private const string ToggleServerKey = "s";
    #endregion

    #region Private members
    /// <summary>
    /// Running state as known to this view model only; it changes only after Start or Stop finishes
    /// without throwing.
    /// </summary>
    private bool _started;
    private readonly IConfigurationService _configurationService;
    private readonly IHostEnvironment _hostEnvironment;
    private readonly ILogger<MainWindowViewModel> _logger;
    private readonly CommunicationOptions _communicationOptions;
    #endregion

    #region Public methods
    #region Overrides
    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // NOP
    }

    public override async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Outside Development the keyboard toggle is never attached.
        if (!_hostEnvironment.IsDevelopment())
        {
            return;
        }

        _started = false;
        _logger.LogInformation("Press \"{Key}\" to Start or Stop the server", ToggleServerKey.ToUpperInvariant());

        IRegionManager regionManager = ContainerLocator.Container.Resolve<IRegionManager>();
        // Attaching the handler waits until MainRegion is registered, yielding to the dispatcher
        // between checks.
        while (!regionManager.Regions.ContainsRegionWithName("MainRegion"))
        {
            await Task.Yield();
        }

        TextCompositionManager.AddTextInputHandler(System.Windows.Application.Current.MainWindow, OnInput);
    }
    #endregion
    #endregion

    #region Private methods
    private async void OnInput(object sender, TextCompositionEventArgs e)
    {
        try
        {
            if (!_started && e.Text.Equals(ToggleServerKey, StringComparison.Ordinal))
            {
                INetworkingServer networkingServer = ContainerLocator.Container.Resolve<INetworkingServer>();
                // The port must be configured, because Value throws when NetworkingServerPort is
                // null; the catch below logs that error.
                await networkingServer.Start(_communicationOptions.NetworkingServerProtocol, _communicationOptions.NetworkingServerPort!.Value, default);
                // Set only after the start succeeds, so a failed start leaves the next press
                // trying to start again.
                _started = true;
            }
            else if (_started && e.Text.Equals(ToggleServerKey, StringComparison.Ordinal))
            {
                INetworkingServer networkingServer = ContainerLocator.Container.Resolve<INetworkingServer>();
                await networkingServer.Stop(default);
                _started = false;
            }
        }
        catch (Exception ex)
        {
            var logger = ContainerLocator.Current.Resolve<ILogger<MainWindowViewModel>>();
            logger.LogCritical(ex, "Unhandled error");
        }
    }
    #endregion
}
