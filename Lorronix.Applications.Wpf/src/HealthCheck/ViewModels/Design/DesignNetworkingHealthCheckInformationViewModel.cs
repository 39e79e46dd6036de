using System.Diagnostics.CodeAnalysis;
using Lorronix.Library.HealthCheck;

namespace Lorronix.Applications.Wpf.HealthCheck.ViewModels.Design;

/// <summary>
/// Exposes networking health check information.
/// </summary>
/// <remarks>
/// See <a href="https://github.com/dotnet/runtime/blob/v10.0.12/src/libraries/Microsoft.Extensions.Diagnostics.HealthChecks/src/DefaultHealthCheckService.cs">DefaultHealthCheckService</a>.
/// Expected to be used with design time scenarios only.
/// </remarks>
[ExcludeFromCodeCoverage]
public class DesignNetworkingHealthCheckInformationViewModel : NetworkingHealthCheckInformationViewModel
{
    /// <summary>
    /// Initializes a new instance of <see cref="DesignNetworkingHealthCheckInformationViewModel" />.
    /// </summary>
    public DesignNetworkingHealthCheckInformationViewModel() : base(null!)
    {
        // Sets the same value as the base constructor, so the designer shows the state before any
        // report.
        Quality = ServiceHealth.Unknown;
    }
}
