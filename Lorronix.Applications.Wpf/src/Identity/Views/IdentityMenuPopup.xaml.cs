/*
 * Code-behind for the identity menu popup. It only loads the markup, so any behaviour comes from
 * XAML bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lorronix.Applications.Wpf.Identity.Views;

[ExcludeFromCodeCoverage (Justification = "Provides view logic only. Exception logic is ensured through logging service and all constants are well defined.")]
public partial class IdentityMenuPopup 
{
  
    public IdentityMenuPopup()
    {
        InitializeComponent();
    }
}
