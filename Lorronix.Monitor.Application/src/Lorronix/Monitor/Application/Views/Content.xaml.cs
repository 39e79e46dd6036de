using System.Windows.Controls;

namespace Lorronix.Monitor.Application.Views;

/// <summary>
/// The status view: machine, server, connection status and the current message.
/// </summary>
public partial class Content : UserControl
{
    public Content()
    {
        InitializeComponent();
    }
}
