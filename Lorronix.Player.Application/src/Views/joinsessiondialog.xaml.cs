/*
 * Code-behind for the JoinSessionDialog user control; its constructor only builds the visual tree
 * declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for JoinSessionDialog.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class JoinSessionDialog : UserControl
    {
        public JoinSessionDialog()
        {
            InitializeComponent();
        }
    }
}
