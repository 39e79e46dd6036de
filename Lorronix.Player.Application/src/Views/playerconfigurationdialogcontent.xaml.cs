/*
 * Code-behind for the PlayerConfigurationDialogContent user control; its constructor only calls
 * InitializeComponent to load its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for PlayerConfigurationDialogContent.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class PlayerConfigurationDialogContent : UserControl
    {
        public PlayerConfigurationDialogContent()
        {
            InitializeComponent();
        }
    }
}
