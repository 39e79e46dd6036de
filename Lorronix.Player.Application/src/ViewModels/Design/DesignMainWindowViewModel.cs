/*
 * Builds a main window view model with fixed sample state, passing null for most dependencies but
 * real identity options and a stub localizer. The nested localizer answers every lookup with one
 * fixed entry, whatever key or arguments it is given.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Lorronix.Library.Identity;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignMainWindowViewModel : MainWindowViewModel
{
    public DesignMainWindowViewModel() : base(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, Options.Create(new IdentityContext()), null, null, new MockStringLocalizer())
    {
        Maximized = true;
        ApplicationVersion = "1.2.3";
        AdditionalInformation = "Test";
        HasCreateSessionPermission = false;
        SelectedIndex = 1;
        IsAuthorizing = false;
        DownloadsVisible = true;
    }

    /// <summary>
    /// Both indexers ignore the name and arguments and return the only entry, so the list must keep
    /// at least one element or indexing throws ArgumentOutOfRangeException.
    /// </summary>
    private sealed class MockStringLocalizer : IStringLocalizer
    {
        private readonly IReadOnlyList<LocalizedString> _strings =
        [
            new LocalizedString("mock_test", "Mock test")
        ];

        public LocalizedString this[string name] => _strings[0];
        public LocalizedString this[string name, params object[] arguments] => _strings[0];
        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => _strings;
    }
}
