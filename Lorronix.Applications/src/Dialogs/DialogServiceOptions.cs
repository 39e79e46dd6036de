using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Dialogs;

/// <summary>
/// The configuration options for the <see cref="IDialogService"/>.
/// </summary>
[ExcludeFromCodeCoverage]
public class DialogServiceOptions
{
    public string? BusyRegionName { get; set; }
    
    public string? BusyDialogName { get; set; }

    public string? DialogContentName { get; set; }
}
