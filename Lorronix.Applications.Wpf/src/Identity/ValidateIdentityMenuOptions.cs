#nullable enable
using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Wpf.Identity
{
    [OptionsValidator]
    internal sealed partial class ValidateIdentityMenuOptions : IValidateOptions<IdentityMenuOptions>
    {
    }
}
