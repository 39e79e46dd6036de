using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.Identity
{
    [global::Microsoft.Extensions.Options.OptionsValidatorAttribute]
    internal sealed partial class ValidateIdentityClientOptions : global::Microsoft.Extensions.Options.IValidateOptions<global::Lorronix.Library.Identity.IdentityClientOptions>
    {
    }
}
