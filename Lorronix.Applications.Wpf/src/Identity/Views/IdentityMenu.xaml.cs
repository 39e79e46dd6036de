/*
 * Code-behind for the identity menu control. It exposes CircleWidth and CircleHeight as dependency
 * properties so markup can bind, style or animate the circle size.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Lorronix.Applications.Wpf.Identity.Views;

[ExcludeFromCodeCoverage (Justification = "Provides view logic only. Exception logic is ensured through logging service and all constants are well defined.")]
public partial class IdentityMenu
{
    /// <summary>
    /// The registered name must match the CLR wrapper name. Both properties default to 0 when
    /// nothing sets them.
    /// </summary>
    public static readonly DependencyProperty CircleWidthProperty = DependencyProperty.Register ("CircleWidth",
                                                                                                typeof (Double),
                                                                                                typeof (IdentityMenu),
                                                                                                new PropertyMetadata (default (Double)));

    public static readonly DependencyProperty CircleHeightProperty = DependencyProperty.Register ("CircleHeight",
                                                                                                 typeof (Double),
                                                                                                 typeof (IdentityMenu),
                                                                                                 new PropertyMetadata (default (Double)));

    /// <summary>
    /// The wrapper only forwards to GetValue and SetValue, because bindings and styles set the
    /// dependency property directly and skip this accessor.
    /// </summary>
    public Double CircleWidth
    {
        get => (Double) GetValue (CircleWidthProperty);
        set => SetValue (CircleWidthProperty, value);
    }

    public Double CircleHeight
    {
        get => (Double) GetValue (CircleHeightProperty);
        set => SetValue (CircleHeightProperty, value);
    }

    public IdentityMenu()
    {
        InitializeComponent();
    }
}
