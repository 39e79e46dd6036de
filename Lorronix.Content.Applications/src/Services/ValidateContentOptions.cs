using Microsoft.Extensions.Options;

namespace Lorronix.Content.Applications.Services
{
    [OptionsValidator]
    internal sealed partial class ValidateContentOptions : IValidateOptions<ContentOptions>
    {
        // No additional validation needed beyond Data Annotations
    }
}
