using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

[OptionsValidator]
internal sealed partial class ValidateTokenConfiguration
    : IValidateOptions<TokenConfiguration>;
