using Microsoft.Extensions.Options;

namespace Lorronix.Library.Core.Localization;

/// <summary>The options carry no validation attributes, so every value passes.</summary>
public class ValidateApplicationLocaleOptions : IValidateOptions<ApplicationLocaleOptions>
{
    public ValidateOptionsResult Validate(string? name, ApplicationLocaleOptions options) => ValidateOptionsResult.Success;
}
