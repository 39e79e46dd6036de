/*
 * Code-behind for the Menu user control; its constructor only builds the visual tree declared in
 * XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for Menu.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Menu : UserControl
    {
        public Menu()
        {
            InitializeComponent();
        }
    }
}
