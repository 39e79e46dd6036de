using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Storage;

[OptionsValidator]
internal sealed partial class ValidateStorageOptions : IValidateOptions<StorageOptions>
{
}
