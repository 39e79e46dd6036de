using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.Errors;

public class ExceptionOptions
{
    /// <summary>Name of the dialog that shows an unhandled exception.</summary>
    [Required] public string ExceptionDialogContentName { get; set; } = "ExceptionDialogContent";
}

[OptionsValidator]
internal sealed partial class ValidateExceptionOptions : IValidateOptions<ExceptionOptions>;
