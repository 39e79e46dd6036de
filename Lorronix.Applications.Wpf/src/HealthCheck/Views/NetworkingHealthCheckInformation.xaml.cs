using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Applications.Wpf.HealthCheck.Views;

/// <summary>
/// Exposes networking health check information.
/// </summary>
/// <remarks>
/// See <a href="https://github.com/dotnet/runtime/blob/v10.0.12/src/libraries/Microsoft.Extensions.Diagnostics.HealthChecks/src/DefaultHealthCheckService.cs">DefaultHealthCheckService</a>.
/// </remarks>
[ExcludeFromCodeCoverage]
public partial class NetworkingHealthCheckInformation : UserControl
{
    /// <summary>
    /// Initializes a new instance of <see cref="NetworkingHealthCheckInformation" />.
    /// </summary>
    public NetworkingHealthCheckInformation()
    {
        // Loads the XAML-defined layout; the data comes from
        // NetworkingHealthCheckInformationViewModel.
        InitializeComponent();
    }
}
