/*
 * Code-behind for the Applications user control; its constructor only calls InitializeComponent to
 * build the layout declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for Applications.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Applications : UserControl
    {
        public Applications()
        {
            InitializeComponent();
        }
    }
}
