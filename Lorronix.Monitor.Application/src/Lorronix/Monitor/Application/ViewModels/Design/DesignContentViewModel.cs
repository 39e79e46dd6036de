/*
 * Sample view model that passes null for all nine base dependencies and fills the displayed fields
 * with fixed example values, so it needs no services.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Monitor.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignContentViewModel : ContentViewModel
{
    public DesignContentViewModel()
        : base(null!, null!, null!, null!, null!, null!, null!, null!, null!)
    {
        MachineName = "test machine name";
        ServerPort = 1;
        ServerHost = "1.2.3.4";
        Status = "Disconnected";
        Message = "Downloading application 'test application': 10%...";
    }
}
