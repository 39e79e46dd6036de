using System.Windows;

namespace Lorronix.Monitor.Application.Views;

/// <summary>
/// The shell: title, version, information, minimise and exit, and the main and busy regions.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
