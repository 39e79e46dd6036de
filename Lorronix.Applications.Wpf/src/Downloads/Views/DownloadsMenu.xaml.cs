using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.Downloads.Views;

/// <summary>
/// Downloads menu related UI elements.
/// </summary>
[ExcludeFromCodeCoverage]
public partial class DownloadsMenu : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Initializes a new instance of <see cref="DownloadsMenu" />.
    /// </summary>
    public DownloadsMenu()
    {
        // Loads the XAML-defined layout bound to DownloadsMenuViewModel.
        InitializeComponent();
    }
}
