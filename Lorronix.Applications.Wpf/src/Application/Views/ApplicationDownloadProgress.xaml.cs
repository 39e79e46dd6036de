using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lorronix.Applications.Wpf.Application.Views;

/// <summary>
/// Interaction logic for ApplicationDownloadProgress.xaml
/// </summary>
[ExcludeFromCodeCoverage]
public partial class ApplicationDownloadProgress : UserControl
{
    /// <summary>
    /// Identifies the <see cref="BackgroundVisibility"/> property.
    /// </summary>
    /// <returns>
    /// The identifier for the <see cref="BackgroundVisibility"/> property.
    /// </returns>
    public static readonly DependencyProperty BackgroundVisibilityProperty = DependencyProperty.Register("BackgroundVisibility", typeof(Visibility), typeof(ApplicationDownloadProgress));

    /// <summary>
    /// Gets or sets the background visibility.
    /// </summary>
    /// <value>
    /// The background visibility.
    /// </value>
    public Visibility BackgroundVisibility
    {
        // Registered with no metadata, so the default is the first enum value, Visible.
        get => (Visibility)GetValue(BackgroundVisibilityProperty);
        set => SetValue(BackgroundVisibilityProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="Progress"/> property.
    /// </summary>
    /// <returns>
    /// The identifier for the <see cref="Progress"/> property.
    /// </returns>
    public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(float), typeof(ApplicationDownloadProgress));

    /// <summary>
    /// Gets or sets the progress.
    /// </summary>
    /// <value>
    /// The progress.
    /// </value>
    public float Progress
    {
        // The value type is float, so setting a double or int through SetValue without conversion
        // throws; the default is 0.
        get => (float)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="Command"/> property.
    /// </summary>
    /// <returns>
    /// The identifier for the <see cref="Command"/> property.
    /// </returns>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(ApplicationDownloadProgress));

    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>
    /// The command.
    /// </value>
    public System.Windows.Input.ICommand Command
    {
        // The command has no default value and returns null until one is bound.
        get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="ContentPadding"/> property.
    /// </summary>
    /// <returns>
    /// The identifier for the <see cref="ContentPadding"/> property.
    /// </returns>
    public static readonly DependencyProperty ContentPaddingProperty = DependencyProperty.Register("ContentPadding", typeof(Thickness), typeof(ApplicationDownloadProgress));

    /// <summary>
    /// Gets or sets the content padding.
    /// </summary>
    /// <value>
    /// The content padding.
    /// </value>
    public Thickness ContentPadding
    {
        // The default padding is a zero Thickness.
        get => (Thickness)GetValue(ContentPaddingProperty);
        set => SetValue(ContentPaddingProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationDownloadProgress"/> class.
    /// </summary>
    public ApplicationDownloadProgress()
    {
        // Loads the XAML markup; the dependency properties above have no effect until the template
        // binds to them.
        InitializeComponent();
    }
}
