/*
 * Design-time busy dialog with the fixed text "Test" and no messenger.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Wpf.Dialogs.ViewModels.Design;

[ExcludeFromCodeCoverage]
public partial class DesignBusyDialogViewModel : BusyDialogViewModel
{
    public DesignBusyDialogViewModel() : base(null)
    {
        Text = "Test";
    }
}
