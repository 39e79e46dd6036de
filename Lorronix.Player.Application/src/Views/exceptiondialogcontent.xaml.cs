/*
 * Code-behind for the ExceptionDialogContent user control; its constructor only calls
 * InitializeComponent to load the XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for ExceptionDialogContent.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ExceptionDialogContent : UserControl
    {
        public ExceptionDialogContent()
        {
            InitializeComponent();
        }
    }
}
