/*
 * Code-behind for the SessionApplicationInformation control, which derives from
 * AnimatedVisibilityUserControl rather than UserControl; its constructor only builds the visual
 * tree declared in the matching XAML file.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lorronix.Applications.Wpf;
using Lorronix.Applications.Wpf.UserControls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for SessionApplicationInformation.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SessionApplicationInformation : AnimatedVisibilityUserControl
    {
        public SessionApplicationInformation()
        {
            InitializeComponent();
        }
    }
}
