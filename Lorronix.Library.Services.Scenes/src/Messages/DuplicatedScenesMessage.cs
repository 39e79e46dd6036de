/*
 * Carries a duplicated-scenes validation result as a message; the result is set once in the
 * constructor and exposed read-only.
 */
using System.Diagnostics.CodeAnalysis;

using Lorronix.Library.Services.Scenes.Validation;

namespace Lorronix.Library.Services.Scenes.Messages;

[ExcludeFromCodeCoverage]
public class DuplicatedScenesMessage
{
    public DuplicatedScenesValidationResult ValidationResult { get; }

    public DuplicatedScenesMessage(DuplicatedScenesValidationResult validationResult)
    {
        ValidationResult = validationResult;
    }
}
