/*
 * Specializes the shared applications view model for ApplicationViewModel items without adding
 * members. All behaviour comes from BaseApplicationsViewModel, and this class only supplies the
 * item type and its dependencies.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Provider;
using Lorronix.Applications.State;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Dialogs;
using Lorronix.Library.File.Applications.Files;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public class ApplicationsViewModel : BaseApplicationsViewModel<ApplicationViewModel>
    {
        /// <summary>
        /// All eight dependencies are forwarded unchanged and in the same order, so a change to the
        /// base constructor's signature must be mirrored here.
        /// </summary>
        public ApplicationsViewModel
        (
            IApplicationsFileService applicationsFileService,
            IApplicationProvider applicationProvider,
            IBusyDialogService busyDialogService,
            IDialogService dialogService,
            IMessenger messenger,
            IPlayerStateProvider playerStateProvider,
            IServiceProvider serviceProvider,
            IStringLocalizer stringLocalizer
        ) : base(applicationsFileService, applicationProvider, busyDialogService, dialogService, messenger, playerStateProvider, serviceProvider, stringLocalizer)
        {
        }
    }
}
