using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Storage;

[OptionsValidator]
internal sealed partial class ValidateStorageConfiguration : IValidateOptions<StorageConfiguration>
{
}
