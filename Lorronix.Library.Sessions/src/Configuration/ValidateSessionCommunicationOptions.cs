using Microsoft.Extensions.Options;
namespace Lorronix.Library.Sessions.Configuration {
    [OptionsValidator]
    internal sealed partial class ValidateSessionCommunicationOptions : IValidateOptions<SessionCommunicationOptions> {
    }
}
