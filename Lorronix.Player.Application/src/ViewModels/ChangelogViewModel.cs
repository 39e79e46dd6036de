/*
 * Backs the changelog dialog. The constructor takes the application title and version from
 * optional providers. When the dialog opens, the markdown is read from the dialog parameters and
 * HTML comments are removed from it before it is shown with the shared markdown style. The dialog
 * is made closeable, its title is left empty, and its positive button is labelled with the
 * localized close text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Lorronix.Applications.Brand;
using Lorronix.Applications.Wpf.Dialogs;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Wpf;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class ChangelogViewModel : DialogBaseViewModel
    {
        private readonly IStringLocalizer _stringLocalizer;

        [ObservableProperty]
        public partial string MarkdownText { get; set; }

        [ObservableProperty]
        public partial Style MarkdownStyle { get; set; }

        [ObservableProperty]
        public partial string ApplicationName { get; set; }

        [ObservableProperty]
        public partial Version Version { get; set; }

        public override ICommand PositiveCommand => new RelayCommand(() =>
        {
            RaiseRequestClose(new DialogResult(ButtonResult.OK));
        });

        public ChangelogViewModel
        (
            IApplicationBrandProvider applicationBrandProvider,
            IStringLocalizer stringLocalizer,
            IVersionProvider versionProvider
        )
        {
            _stringLocalizer = stringLocalizer;

            // Both providers are optional; a null one leaves its property null.
            if (applicationBrandProvider != null)
            {
                ApplicationName = applicationBrandProvider.GetApplicationTitle();
            }
            if (versionProvider != null)
            {
                Version = versionProvider.GetVersion();
            }
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            IsCloseable = true;
            Title = string.Empty;
            MarkdownStyle = ResourceUtility.GetStyleFromResource("/Lorronix.Library.Wpf;component/Styles/MarkdownStyles.xaml");
            // The opener must store the markdown under exactly this literal key.
            MarkdownText = SanitizeMarkdown(parameters.GetValue<string>("ChangelogContentParameterName"));
            PositiveButton = _stringLocalizer.GetString("General_Close");
        }

        public override void OnDialogClosed()
        {
        }

        /// <summary>
        /// The pattern only matches comments written with a single space inside each delimiter. Its
        /// lazy match removes each comment on its own, so "a &lt;!-- x --&gt; b &lt;!-- y --&gt; c"
        /// becomes "a  b  c". Without Singleline, the dot does not cross newlines, so multi-line
        /// comments are kept, and a match running past 1000 ms throws.
        /// </summary>
        [GeneratedRegex("<!-- .*? -->", RegexOptions.None, 1000)]
        private static partial Regex CommentRegex { get; }

        private static string SanitizeMarkdown(string markdown)
        {
            // Only the comment text is removed; the spaces around it stay, as in the double spaces
            // above.
            return CommentRegex.Replace(markdown, string.Empty);
        }
    }
}
