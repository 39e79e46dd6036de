/*
 * Builds the play form from XAML and filters typed text. ParameterValidationTextBox, a text-input
 * handler, rejects any input that contains a double quote.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorronix.Player.Application.Views
{
    /// <summary>
    /// Interaction logic for PlayForm.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class PlayForm : UserControl
    {
        /// <summary>
        /// Matches one or more double quotes, with a match timeout of 1000 milliseconds.
        /// </summary>
        [GeneratedRegex("[\"]+", RegexOptions.None, 1000)]
        private static partial Regex InvalidCharRegex { get; }

        public PlayForm()
        {
            InitializeComponent();
        }

        private void ParameterValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true cancels the input, so typing ab"c is dropped while abc
            // passes through.
            e.Handled = InvalidCharRegex.IsMatch(e.Text);
        }
    }
}
