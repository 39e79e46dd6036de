/*
 * Code-behind for the main application window; its constructor only builds the window's visual
 * tree from XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Lorronix.Library.Wpf.Control;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
