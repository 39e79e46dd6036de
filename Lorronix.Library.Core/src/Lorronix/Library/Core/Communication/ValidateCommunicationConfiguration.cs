using Microsoft.Extensions.Options;

namespace Lorronix.Library.Core.Communication;

/// <summary>The configuration carries no validation attributes, so every value passes.</summary>
public class ValidateCommunicationConfiguration : IValidateOptions<CommunicationConfiguration>
{
    public ValidateOptionsResult Validate(string? name, CommunicationConfiguration options) => ValidateOptionsResult.Success;
}
