/*
 * Code-behind for the Changelog user control; its constructor only builds the visual tree declared
 * in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for Changelog.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Changelog : UserControl
    {
        public Changelog()
        {
            InitializeComponent();
        }
    }
}
