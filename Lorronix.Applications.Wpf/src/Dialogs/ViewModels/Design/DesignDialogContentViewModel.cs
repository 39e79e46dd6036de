/*
 * Design-time dialog view model whose constructor sets fixed sample text for previewing.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.Dialogs.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignDialogContentViewModel
    : DialogContentViewModel
{
    public DesignDialogContentViewModel()
    {
        Text = "Test text";
    }
}
