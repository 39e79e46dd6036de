using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

[OptionsValidator]
internal sealed partial class ValidateNetworkingHostConfiguration : IValidateOptions<NetworkingHostConfiguration>;
