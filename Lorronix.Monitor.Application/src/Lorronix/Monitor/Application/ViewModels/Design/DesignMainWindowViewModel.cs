/*
 * Sample main window view model built without services, for use where no container is available.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Hosting;
using Prism.Services.Dialogs;
using Lorronix.Library.Dialogs;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Application;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Monitor.Library.Configuration;
using Microsoft.Extensions.Localization;

namespace Lorronix.Monitor.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignMainWindowViewModel : MainWindowViewModel
{
    /// <summary>
    /// Only the options slot gets a real object, because the base constructor reads its Value at
    /// once; the null environment just leaves the version without a suffix.
    /// </summary>
    public DesignMainWindowViewModel()
        : base(null!, null!, null!, null!, null!, null!, null!,
            Options.Create(new CommunicationOptions()), null!)
    { }
}
