using Microsoft.Extensions.Options;

namespace Lorronix.Library.Content;

/// <summary>
/// Validates an instance of <see cref="CloudContentOptions"/> as the result of a validation operation.
/// </summary>
[OptionsValidator]
internal sealed partial class ValidateCloudContentOptions : IValidateOptions<CloudContentOptions>
{
}
