using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Updates;

[OptionsValidator]
internal sealed partial class ValidateLorronixSparkleOptions  : IValidateOptions<LorronixSparkleOptions>;
