using Microsoft.Extensions.Options;

namespace Lorronix.Player.Library.Configuration;

[OptionsValidator]
internal sealed partial class ValidateAboutOptions : IValidateOptions<AboutOptions>;
