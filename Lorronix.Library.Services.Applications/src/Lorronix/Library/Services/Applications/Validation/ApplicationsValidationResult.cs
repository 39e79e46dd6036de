/*
 * Holds one Success flag, which derived validation results set through this constructor.
 */
namespace Lorronix.Library.Services.Applications.Validation
{
    public class ApplicationsValidationResult
    {
        public bool Success { get; set; }

        public ApplicationsValidationResult(bool success)
        {
            Success = success;
        }
    }
}
