/*
 * Code-behind for the Auth user control; the constructor only builds the visual tree defined in
 * its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for Auth.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Auth : UserControl
    {
        public Auth()
        {
            InitializeComponent();
        }
    }
}
