namespace Lorronix.Player.Library.Configuration
{
    [Microsoft.Extensions.Options.OptionsValidator]
    internal sealed partial class ValidatePlayerUserOptions : Microsoft.Extensions.Options.IValidateOptions<PlayerUserOptions>
    {
    }
}
