using Microsoft.Extensions.Options;

namespace Lorronix.Content.Applications.Services
{
    [OptionsValidator]
    internal sealed partial class ValidateApplicationsProviderBackendOptions : IValidateOptions<ApplicationsProviderBackendOptions>
    {
        // No additional validation needed beyond Data Annotations
    }
}
