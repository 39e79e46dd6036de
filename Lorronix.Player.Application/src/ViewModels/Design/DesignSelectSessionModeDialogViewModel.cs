/*
 * Builds a session-mode dialog view model with null dependencies, cloud session creation allowed,
 * the LimitedSingleUse mode, a Warning health state and one information string.
 */
using System.Diagnostics.CodeAnalysis;
using Lorronix.Library.HealthCheck;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignSelectSessionModeDialogViewModel : SelectSessionModeDialogViewModel
{
    public DesignSelectSessionModeDialogViewModel() : base(null, null, null)
    {
        CanCreateCloudSession = true;
        SessionMode = Lorronix.Library.Sessions.Data.SessionMode.LimitedSingleUse;
        ServiceHealth = ServiceHealth.Warning;
        InformationItem = "Information 1";
    }
}
