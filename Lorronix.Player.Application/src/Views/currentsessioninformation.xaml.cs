/*
 * Code-behind for the CurrentSessionInformation user control; the constructor only calls
 * InitializeComponent to load its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for CurrentSessionInformation.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class CurrentSessionInformation : UserControl
    {
        public CurrentSessionInformation()
        {
            InitializeComponent();
        }
    }
}
