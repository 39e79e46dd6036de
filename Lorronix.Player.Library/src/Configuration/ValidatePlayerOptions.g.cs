namespace Lorronix.Player.Library.Configuration
{
    [Microsoft.Extensions.Options.OptionsValidator]
    internal sealed partial class ValidatePlayerOptions : Microsoft.Extensions.Options.IValidateOptions<PlayerOptions>
    {
    }
}
