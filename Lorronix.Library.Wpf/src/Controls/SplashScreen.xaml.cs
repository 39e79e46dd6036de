namespace Lorronix.Library.Wpf.Controls;

/// <summary>
/// Start-up splash content: shows the state text of its SplashScreenViewModel.
/// </summary>
public partial class SplashScreen
{
    public SplashScreen()
    {
        InitializeComponent();
    }
}
