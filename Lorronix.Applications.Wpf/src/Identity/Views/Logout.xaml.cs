/*
 * Code-behind for the logout view, the navigation target after a confirmed logout. It only loads
 * its markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Lorronix.Applications.Wpf.Identity.Views;

[ExcludeFromCodeCoverage (Justification = "Provides view logic only. Exception logic is ensured through logging service and all constants are well defined.")]
public partial class Logout
{
    public Logout()
    {
        InitializeComponent();
    }
}
