using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Communication.Constants;
using Lorronix.Communication.Messages;
using Lorronix.Monitor.Library.Communication;
using Lorronix.Monitor.Library.Configuration;

namespace Lorronix.Monitor.Library.Battery;

/// <summary>
/// Every <see cref="CommunicationOptions.BatterySpan"/> seconds, while connected, sends the battery level
/// and whether the machine is plugged in.
/// </summary>
internal sealed class BatteryCommunicationHostedService(IBatteryInfoProvider batteryInfoProvider, ICommunicationService communicationService,
    IMessageSenderService messageSenderService, IOptions<CommunicationOptions> communicationOptionsAccessor,
    ILogger<BatteryCommunicationHostedService> logger) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // BatterySpan must be set and positive; a zero or negative period makes PeriodicTimer
        // throw.
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(communicationOptionsAccessor.Value.BatterySpan!.Value));
        // The first send comes one full span after start; cancelling the stopping token ends the
        // loop by throwing out of the wait.
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            try
            {
                if (communicationService.Connected)
                {
                    await messageSenderService.Send(new Message<IBatteryInfoProvider> { Type = CommandNames.BatteryUpdate, Data = batteryInfoProvider }, stoppingToken);
                }
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                // Other failures are only logged, and the next tick tries again.
                logger.LogError(exception, "Could not send the battery status");
            }
        }
    }
}
