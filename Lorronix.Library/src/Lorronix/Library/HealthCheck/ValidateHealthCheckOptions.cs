using Microsoft.Extensions.Options;

namespace Lorronix.Library.HealthCheck;

[OptionsValidator]
internal sealed partial class ValidateHealthCheckOptions : IValidateOptions<HealthCheckOptions>;
