namespace Lorronix.Monitor.Library.Configuration
{
    using Microsoft.Extensions.Options;

    [OptionsValidator]
    internal sealed partial class ValidateMonitorOptions
       : IValidateOptions<MonitorOptions>
    {
    }
}
