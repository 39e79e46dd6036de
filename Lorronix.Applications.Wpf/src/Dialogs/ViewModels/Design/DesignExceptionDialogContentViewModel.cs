/*
 * Design-time exception dialog view model with a fixed title and a long multi-sentence message for
 * previewing text layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Lorronix.Applications.Wpf.Dialogs.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignExceptionDialogContentViewModel
    : ExceptionDialogContentViewModel
{
    public DesignExceptionDialogContentViewModel()
        : base(null!, null!)
    {
        Title = "Test title";

        StringBuilder builder = new();
        _ = builder.Append("Sometimes a random word just isn't enough, and that is where the random sentence generator comes into play. ")
                .Append("By inputting the desired number, you can make a list of as many random sentences as you want or need. ")
                .Append("Producing random sentences can be helpful in a number of different ways.");

        Message = builder.ToString();
    }
}
