/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views;

[ExcludeFromCodeCoverage]
public partial class About : UserControl
{
    public About()
    {
        InitializeComponent();
    }
}
