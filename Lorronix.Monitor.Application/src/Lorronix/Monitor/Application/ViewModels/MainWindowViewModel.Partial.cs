/*
 * Holds the constructor and the version label of the main window view model, and the command that
 * opens the global configuration dialog. The constructor stores the injected services and options
 * in fields that the navigation and keyboard handlers read later. It also builds the version
 * string once from the running assembly.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.Extensions.Hosting;
using Prism.Services.Dialogs;
using Lorronix.Library.Dialogs;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Application;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Monitor.Library.Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Localization;

namespace Lorronix.Monitor.Application.ViewModels;

[ExcludeFromCodeCoverage]
public partial class MainWindowViewModel
    : Applications.Wpf.ViewModels.MainWindowLightBaseViewModel
{
    #region Constructor
    public MainWindowViewModel(
            IApplicationExitService applicationExitService,
            IBusyDialogService busyDialogService,
            IConfigurationService configurationService,
            IDialogService dialogService,
            IHost host,
            IHostEnvironment hostEnvironment,
            ILogger<MainWindowViewModel> logger,
            IOptions<CommunicationOptions> communicationOptionsAccessor,
            IStringLocalizer stringLocalizer)
        : base(applicationExitService, busyDialogService, dialogService, host, stringLocalizer)
    {
        _configurationService = configurationService;
        _hostEnvironment = hostEnvironment;
        _logger = logger;
        // The options are unwrapped once here, so a null accessor throws during construction,
        // while the other services are only stored.
        _communicationOptions = communicationOptionsAccessor.Value;

        Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version!;
        StringBuilder sb = new();
        _ = sb
            .Append('v')
            .Append(version.Major)
            .Append('.')
            .Append(version.Minor)
            .Append('.')
            .Append(version.Build);
        ApplicationVersion = sb.ToString();
        // A null environment is allowed here; any environment other than Production appends its
        // name, for example "v2.4.17 (Staging)".
        if (_hostEnvironment is not null && !_hostEnvironment.IsProduction())
        {
            ApplicationVersion += $" ({_hostEnvironment.EnvironmentName})";
        }
    }
    #endregion

    #region Public Properties
    #region ApplicationVersion
    /// <summary>
    /// The toolkit generates a public ApplicationVersion property from this field that raises
    /// change notification.
    /// </summary>
    [ObservableProperty]
    private string _applicationVersion;
    #endregion
    #endregion

    #region Commands
    /// <summary>
    /// Exposed to the view as the generated ShowInformationCommand.
    /// </summary>
    [RelayCommand]
    private void ShowInformation() =>
        _configurationService.ShowGlobalConfigurationDialog();
    #endregion
}
