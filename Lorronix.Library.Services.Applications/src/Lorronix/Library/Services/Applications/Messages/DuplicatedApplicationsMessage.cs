/*
 * Wraps a duplicated-applications validation result in a message; the result is set once in the
 * constructor and passed on unchanged.
 */
namespace Lorronix.Library.Services.Applications.Messages
{
    using System.Diagnostics.CodeAnalysis;
    using Lorronix.Library.Services.Applications.Validation;

    [ExcludeFromCodeCoverage]
    public class DuplicatedApplicationsMessage
    {
        public DuplicatedApplicationsValidationResult ValidationResult { get; }

        public DuplicatedApplicationsMessage(DuplicatedApplicationsValidationResult validationResult)
        {
            ValidationResult = validationResult;
        }
    }
}
