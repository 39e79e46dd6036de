using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Server.Tokens;

/// <summary>
/// Validates the JWT token service configuration.
/// </summary>
[OptionsValidator]
internal sealed partial class ValidateTokenConfiguration : IValidateOptions<TokenConfiguration>;
