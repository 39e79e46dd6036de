/*
 * Code-behind for the SelectSessionModeDialog user control; its constructor only calls
 * InitializeComponent to load its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for SelectSessionModeDialog.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SelectSessionModeDialog : UserControl
    {
        public SelectSessionModeDialog()
        {
            InitializeComponent();
        }
    }
}
