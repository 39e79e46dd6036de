/*
 * Code-behind for the SessionSelection user control; its constructor only builds the visual tree
 * declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for SessionSelection.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SessionSelection : UserControl
    {
        public SessionSelection()
        {
            InitializeComponent();
        }
    }
}
