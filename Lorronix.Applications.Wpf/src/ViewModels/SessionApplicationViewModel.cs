/*
 * Extends the application view model with one bindable flag, IsRecentlyUsed, and no other
 * behavior. The constructor forwards its nine dependencies to the base unchanged and in the same
 * order.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Localization;
using Quartz;
using Quartz.Extensibility;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Content.Jobs;
using Lorronix.Applications.Images;
using Lorronix.Library.Dialogs;
using Lorronix.Applications.Jobs;
using Lorronix.Applications.Localization;

namespace Lorronix.Applications.Wpf.ViewModels;

[ExcludeFromCodeCoverage]
public partial class SessionApplicationViewModel : ApplicationViewModel
{
    /// <summary>
    /// Defaults to false; nothing here sets it, and assigning it raises PropertyChanged.
    /// </summary>
    [ObservableProperty]
    public partial bool IsRecentlyUsed { get; set; }

    /// <summary>
    /// The parameters mirror the base constructor; a dependency added there must be added here too
    /// and passed on in the same position.
    /// </summary>
    public SessionApplicationViewModel(
        IApplicationDownloadJobFactory applicationDownloadJobFactory,
        IApplicationSupportChecker applicationSupportChecker,
        IBusyDialogService busyDialogService,
        IJobFactory jobFactory,
        ILoadableImageRegistry loadableImageRegistry,
        ILocalizationService localizationService,
        IRunningJobProvider runningJobProvider,
        ISchedulerFactory schedulerFactory,
        IStringLocalizer stringLocalizer)
        : base(
            applicationDownloadJobFactory,
            applicationSupportChecker,
            busyDialogService,
            jobFactory,
            loadableImageRegistry,
            localizationService,
            runningJobProvider,
            schedulerFactory,
            stringLocalizer
        )
    {
    }
}
