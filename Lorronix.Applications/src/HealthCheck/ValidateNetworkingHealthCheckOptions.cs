using Microsoft.Extensions.Options;

namespace Lorronix.Applications.HealthCheck;

[OptionsValidator]
internal sealed partial class ValidateNetworkingHealthCheckOptions : IValidateOptions<NetworkingHealthCheckOptions>
{
}
