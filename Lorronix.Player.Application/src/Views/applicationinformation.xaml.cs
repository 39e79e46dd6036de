/*
 * Code-behind for a control derived from AnimatedVisibilityUserControl; its constructor only
 * builds the visual tree declared in the matching XAML.
 */
using Lorronix.Applications.Wpf.UserControls;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for ApplicationInformation.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ApplicationInformation : AnimatedVisibilityUserControl
    {
        public ApplicationInformation()
        {
            InitializeComponent();
        }
    }
}
