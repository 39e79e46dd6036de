using Microsoft.Extensions.Options;

namespace Lorronix.Library.File.Files;

[OptionsValidator]
internal sealed partial class ValidateFileOptions : IValidateOptions<FileOptions>
{
}
