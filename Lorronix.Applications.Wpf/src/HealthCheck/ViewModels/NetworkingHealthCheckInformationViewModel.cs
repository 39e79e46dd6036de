using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.HealthCheck;
using Lorronix.Library.HealthCheck;

namespace Lorronix.Applications.Wpf.HealthCheck.ViewModels;

/// <summary>
/// Exposes networking health check information.
/// </summary>
/// <remarks>
/// See <a href="https://github.com/dotnet/runtime/blob/v10.0.12/src/libraries/Microsoft.Extensions.Diagnostics.HealthChecks/src/DefaultHealthCheckService.cs">DefaultHealthCheckService</a>.
/// </remarks>
[ExcludeFromCodeCoverage]
public partial class NetworkingHealthCheckInformationViewModel : ObservableObject, IRecipient<NetworkingHealthCheckDataMessage>
{
    /// <summary>
    /// Gets or sets current networking's request average latency.
    /// </summary>
    [ObservableProperty]
    public partial float Latency { get; set; }

    /// <summary>
    /// Gets or sets current networking's request package loss.
    /// </summary>
    [ObservableProperty]
    public partial float PackageLoss { get; set; }

    /// <summary>
    /// Gets or sets current networking's request quality.
    /// </summary>
    [ObservableProperty]
    public partial ServiceHealth Quality { get; set; }

    /// <summary>
    /// Initializes a new instance of <see cref="NetworkingHealthCheckInformationViewModel" />.
    /// </summary>
    /// <param name="messenger">
    /// Allows adding message registrations.
    /// </param>
    public NetworkingHealthCheckInformationViewModel(IMessenger? messenger)
    {
        // Unknown until the first health report arrives.
        Quality = ServiceHealth.Unknown;

        // A null messenger is allowed so design-time subclasses can build without a messenger;
        // such instances never receive reports.
        if (messenger is not null)
        {
            messenger.RegisterAll(this);
        }
    }

    /// <summary>
    /// Receives a message whenever the networking health check report changes.
    /// </summary>
    /// <param name="message">
    /// The <see cref="NetworkingHealthCheckDataMessage" /> received message.
    /// </param>
    public void Receive(NetworkingHealthCheckDataMessage message)
    {
        Latency = message.AveragePing;
        // Turns the fraction into a percentage, e.g. 0.025 becomes 2.5.
        PackageLoss = message.PackageLossPercentage * 100;
        Quality = message.ServiceHealth;
    }
}
