using Microsoft.Extensions.Options;

namespace Lorronix.Applications.ApplicationSupport;

[OptionsValidator]
internal sealed partial class ValidateApplicationSupportOptions : IValidateOptions<ApplicationSupportOptions>
{
}
