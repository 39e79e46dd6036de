using Microsoft.Extensions.Options;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.DeepLinking;

[OptionsValidator]
internal sealed partial class ValidateDeepLinkingOptions : IValidateOptions<DeepLinkingOptions> { }
