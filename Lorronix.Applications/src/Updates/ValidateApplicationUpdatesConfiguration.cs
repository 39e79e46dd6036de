using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Updates;

[OptionsValidator]
internal sealed partial class ValidateApplicationUpdatesConfiguration  : IValidateOptions<ApplicationUpdatesConfiguration>;
