/*
 * Base validation result holding only a settable success flag.
 */
namespace Lorronix.Library.Services.Scenes.Validation;

public class ScenesValidationResult
{
    public bool Success { get; set; }

    public ScenesValidationResult(bool success)
    {
        Success = success;
    }
}
