/*
 * Lists the applications available for a session by reusing the shared session application list
 * with the cloud environment as its target. The constructor only passes its services to the base
 * class, so all behaviour comes from there.
 */
using Microsoft.Extensions.Localization;

using Prism.Services.Dialogs;

using System;
using System.Diagnostics.CodeAnalysis;

using Lorronix.Applications.Application;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Dialogs;

namespace Lorronix.Player.Application.ViewModels;

[ExcludeFromCodeCoverage]
public class SessionApplicationsViewModel : BaseSessionApplicationsViewModel<SessionApplicationViewModel>
{
    /// <summary>
    /// This override is the only thing the class adds and decides which environment the base list
    /// works with.
    /// </summary>
    protected override ApplicationEnvironments Environment => ApplicationEnvironments.Cloud;

    public SessionApplicationsViewModel(IApplicationHistoryService applicationHistoryService,
        IApplicationProvider applicationProvider,
        IBusyDialogService busyDialogService,
        IDialogService dialogService,
        IServiceProvider serviceProvider,
        IStringLocalizer stringLocalizer) :
        base(applicationHistoryService, applicationProvider, busyDialogService, dialogService, serviceProvider,
            stringLocalizer)
    {
    }
}
