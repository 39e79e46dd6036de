using Microsoft.Extensions.Options;

namespace Lorronix.Library.Localization;

[OptionsValidator]
internal sealed partial class ValidateStringLocalizerOptions : IValidateOptions<StringLocalizerOptions>
{
}
