/*
 * Hosts caller-supplied content inside the control's AdditionalContentHost panel. Assigning the
 * AdditionalContent dependency property, whether in code, by binding or in XAML, fires the static
 * change callback. That callback forwards the new value to SetAdditionalContent, which swaps the
 * panel's contents.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for ApplicationInformationContent.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ApplicationInformationContent : UserControl
    {
        /// <summary>
        /// The default is null, so the host stays empty until a value is assigned, and the callback
        /// never runs for the default itself.
        /// </summary>
        public static readonly DependencyProperty AdditionalContentProperty =
            DependencyProperty.Register(
                nameof(AdditionalContent),
                typeof(object),
                typeof(ApplicationInformationContent),
                new PropertyMetadata(null, OnAdditionalContentChanged));

        public object? AdditionalContent
        {
            get => GetValue(AdditionalContentProperty);
            set => SetValue(AdditionalContentProperty, value);
        }

        private static void OnAdditionalContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (ApplicationInformationContent)d;
            view.SetAdditionalContent(e.NewValue);
        }

        public ApplicationInformationContent()
        {
            InitializeComponent();
        }

        private void SetAdditionalContent(object? value)
        {
            // Clearing first means each new value replaces the previous element; a null or
            // non-UIElement value leaves the panel empty.
            AdditionalContentHost.Children.Clear();

            if (value is UIElement element)
            {
                AdditionalContentHost.Children.Add(element);
            }
        }
    }
}
