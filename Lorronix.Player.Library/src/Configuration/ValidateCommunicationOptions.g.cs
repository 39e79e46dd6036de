namespace Lorronix.Player.Library.Configuration
{
    [Microsoft.Extensions.Options.OptionsValidator]
    internal sealed partial class ValidateCommunicationOptions : Microsoft.Extensions.Options.IValidateOptions<CommunicationOptions>
    {
    }
}
