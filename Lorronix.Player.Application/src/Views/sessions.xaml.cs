/*
 * Code-behind for the Sessions user control; its constructor only calls InitializeComponent, so
 * the control's layout comes entirely from its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lorronix.Applications.Wpf.UserControls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for Sessions.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class Sessions : UserControl
    {
        public Sessions()
        {
            InitializeComponent();
        }
    }
}
