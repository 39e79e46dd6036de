/*
 * Starts the monitor application by asking the main region to show the content view and then
 * starting the communication service. Only if that start reports success does it check for updates
 * while a busy dialog shows progress. Update-service events for checked, download progress and
 * downloaded become localized dialog text through handlers that are attached before CheckUpdates
 * is awaited, so they catch events raised during the check.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;

using Prism.Regions;
using Prism.Services.Dialogs;

using System;
using System.Threading;
using System.Threading.Tasks;

using Lorronix.Applications.Application;
using Lorronix.Applications.Wpf.Application;
using Lorronix.Library.Dialogs;
using Lorronix.Monitor.Library.Communication;

namespace Lorronix.Monitor.Library.Wpf.Applications
{
    /// <summary>
    /// Defines the <see cref="MonitorApplicationService" />.
    /// </summary>
    internal sealed class MonitorApplicationService : ApplicationBaseService
    {
        private readonly IApplicationUpdateService _applicationUpdateService;
        private readonly IBusyDialogService _busyDialogService;
        private readonly ICommunicationService _communicationService;
        private readonly IRegionManager _regionManager;
        private readonly IStringLocalizer _stringLocalizer;

        /// <summary>
        /// Keeps the localizer both in the base and in its own field, because Initialize needs it
        /// for the busy-dialog text; the base logger uses the ApplicationBaseService category.
        /// </summary>
        public MonitorApplicationService(IApplicationExitService applicationExitService,
                                         IApplicationUpdateService applicationUpdateService,
                                         IBusyDialogService busyDialogService,
                                         ICommunicationService communicationService,
                                         IDialogService dialogService,
                                         ILoggerFactory loggerFactory,
                                         IRegionManager regionManager,
                                         IStringLocalizer stringLocalizer)
            : base(applicationExitService, dialogService, loggerFactory.CreateLogger<ApplicationBaseService>(), stringLocalizer)
        {
            _applicationUpdateService = applicationUpdateService;
            _busyDialogService = busyDialogService;
            _communicationService = communicationService;
            _regionManager = regionManager;
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// Navigation is requested before the communication start, so the content view is requested
        /// even when Start returns false; in that case no busy dialog is shown and no update check
        /// runs.
        /// </summary>
        protected override async Task Initialize(CancellationToken cancellationToken)
        {
            // Request navigation to the main content
            _regionManager.RequestNavigate("MainRegion", "Content");

            // Start the communication service
            if (await _communicationService.Start(cancellationToken))
            {
                _busyDialogService.ShowBusyDialog(_stringLocalizer.GetString("Update_CheckingVersion"));

                _applicationUpdateService.OnApplicationUpdatesChecked += (sender, e) =>
                {
#pragma warning disable IDE0072 // Add missing cases
                    // When an update is found, the text is set from the new-version resource with
                    // 0 as its argument; download progress then reuses that resource with the
                    // current progress.
                    if (e.HasToUpdate)
                        _busyDialogService.SetText(_stringLocalizer.GetString("Update_NewVersionFound", 0));
                    else
                        _busyDialogService.SetText(_stringLocalizer.GetString("Update_NoVersionFound"));
#pragma warning restore IDE0072 // Add missing cases
                };
                _applicationUpdateService.OnApplicationDownloadProgressChanged += (sender, e) =>
                {
                    // Progress is converted to an int before formatting, so a progress of 42 gives
                    // the same text the check showed with 0, but with 42.
                    _busyDialogService.SetText(_stringLocalizer.GetString("Update_NewVersionFound", Convert.ToInt32(e.Progress)));
                };
                _applicationUpdateService.OnApplicationDownloaded += (sender, e) =>
                {
                    _busyDialogService.SetText(_stringLocalizer.GetString("Update_NewVersionDownloaded"));
                };

                // Check for application updates
                await _applicationUpdateService.CheckUpdates(cancellationToken);

                // Runs once CheckUpdates has completed, closing the dialog opened above.
                _busyDialogService.ClearDialog();

            }
        }
    }
}
