/*
 * Code-behind for the SessionApplicationSelection user control; the constructor only calls
 * InitializeComponent to load its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for SessionApplicationSelection.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SessionApplicationSelection : UserControl
    {
        public SessionApplicationSelection()
        {
            InitializeComponent();
        }
    }
}
