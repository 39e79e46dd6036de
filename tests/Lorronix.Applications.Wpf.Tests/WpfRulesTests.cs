/*
 * Tests WPF view-model rules without any window: join-session validation, mapping session data to
 * view models, and searching and filtering the applications list. Dependencies come from Fake<T>,
 * a DispatchProxy that sends every interface call to a lambda, or are passed as null! where these
 * tests do not exercise them. ApplicationsList fills the base class's original item list directly,
 * so the search and filter commands run over known items.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Wpf.Validation;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Application.Mappers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;

namespace Lorronix.Applications.Wpf.Tests;

public class WpfRulesTests
{
    [Fact]
    public void JoinSession_IsBlockedWithALocalizedMessage_UntilAnIdentifierIsGiven_ThenHandsItBack()
    {
        var services = new ServiceCollection();
        services.AddCultureInfoProvider();
        // An empty configuration is enough; the messages expected below are the English texts.
        services.AddLorronixLocalization(new ConfigurationBuilder().Build());
        var localizer = services.BuildServiceProvider().GetRequiredService<IStringLocalizer>();
        var dialog = new JoinSessionDialogViewModel(localizer, new JoinSessionValidator(localizer));
        IDialogResult? result = null;
        dialog.RequestClose += r => result = r;

        // Opening the dialog with no parameters already validates, so the required-id error is
        // present before any input.
        dialog.OnDialogOpened(new DialogParameters());

        var errors = ((INotifyDataErrorInfo)dialog).GetErrors(nameof(dialog.SessionIdentifier)).Cast<string>();
        Assert.Equal("Session id is required.", Assert.Single(errors));
        Assert.False(dialog.JoinCommand.CanExecute(null));

        dialog.SessionIdentifier = "a1b2";
        // With a valid id, the command closes the dialog with OK and hands back the id under
        // JoinSessionIdentifier.
        dialog.JoinCommand.Execute(null);

        Assert.False(dialog.HasErrors);
        Assert.Equal(ButtonResult.OK, result!.Result);
        Assert.Equal("a1b2", result.Parameters.GetValue<string>("JoinSessionIdentifier"));
    }

    [Fact]
    public void SessionMapping_TakesTheApplicationOfTheSessionMode_AndMarksUnknownApplications()
    {
        var applications = new Dictionary<string, ApplicationData>
        {
            ["cloud-only"] = new() { Identifier = "cloud-only", CloudData = Environment("2.0") },
            ["both"] = new() { Identifier = "both", CloudData = Environment("3.1"), LocalData = Environment("3.0") },
        };
        // The provider looks up its first argument, giving null for unknown identifiers. The
        // session service answers true only for user "me". Support always reports Supported.
        var mapper = new PlayerSessionMapper(
            Fake<IApplicationProvider>.Of((_, args) => applications.GetValueOrDefault((string)args![0]!)),
            Fake<ISessionService>.Of((_, args) => ((IndexSessionData)args![0]!).UserId == "me"),
            Fake<IApplicationSupportChecker>.Of((_, _) => ApplicationSupportTypes.Supported));

        // Cloud mode takes the cloud copy's version, 2.0.
        var cloud = mapper.IndexSessionDataToIndexSessionViewModel(Session("cloud-only", SessionMode.Cloud, "me"));
        // Local mode on an application without local data counts as missing and shows the
        // session's own version, 1.0.
        var localWithoutLocalCopy = mapper.IndexSessionDataToIndexSessionViewModel(Session("cloud-only", SessionMode.Local, "other"));
        // With both copies present, local mode takes the local version, 3.0.
        var local = mapper.IndexSessionDataToIndexSessionViewModel(Session("both", SessionMode.Local, "other"));
        // An unknown application is marked NotFound even though the support checker answers
        // Supported.
        var unknown = mapper.IndexSessionDataToIndexSessionViewModel(Session("gone", SessionMode.Cloud, "other"));

        Assert.Equal((true, "2.0", true, ApplicationSupportTypes.Supported), (cloud.HasApplication, cloud.DisplayVersion, cloud.IsOwner, cloud.ApplicationSupport));
        Assert.Equal((false, "1.0"), (localWithoutLocalCopy.HasApplication, localWithoutLocalCopy.DisplayVersion));
        Assert.Equal((true, "3.0", false), (local.HasApplication, local.DisplayVersion, local.IsOwner));
        Assert.Equal((false, "1.0", ApplicationSupportTypes.NotFound), (unknown.HasApplication, unknown.DisplayVersion, unknown.ApplicationSupport));
    }

    [Fact]
    public void ApplicationsSearchAndFilter_MatchNamesIgnoringCase_ThenTheDownloadState()
    {
        // The entry with a null name checks that search and filter tolerate missing names.
        var list = new ApplicationsList(("Forest Walk", true), ("forest fire", false), ("Harbour", true), (null, true));

        // "FOREST" matches both forest entries, so matching ignores case.
        list.CurrentQuery = "FOREST";
        list.SearchCommand.Execute(null);
        Assert.Equal(["Forest Walk", "forest fire"], list.Items.Select(i => i.Name));

        // The query is still FOREST, so the filter narrows the search result to the one not
        // downloaded.
        list.Filter = ApplicationsFilter.NotDownloaded;
        list.ApplyFilterCommand.Execute(null);
        Assert.Equal(["forest fire"], list.Items.Select(i => i.Name));

        list.CurrentQuery = string.Empty;
        list.Filter = ApplicationsFilter.Downloaded;
        list.ApplyFilterCommand.Execute(null);
        // An empty query matches every entry, including the null name, and the original order is
        // kept.
        Assert.Equal(["Forest Walk", "Harbour", null], list.Items.Select(i => i.Name));
    }

    private static EnvironmentApplicationData Environment(string version) => new()
    {
        ApplicationVersion = version, Engine = null, EngineVersion = "1", LorronixVersion = "2.5.0", ETag = version, Size = 1,
        Created = DateTime.UtcNow, Modified = DateTime.UtcNow, FileExtension = ".zip",
    };

    /// <summary>
    /// The session's own application version, 1.0, is the fallback seen for missing applications.
    /// </summary>
    private static IndexSessionData Session(string identifier, SessionMode mode, string userId) => new()
    {
        SessionId = "s", Mode = mode, UserId = userId, Application = new ApplicationSessionData(identifier, identifier, "1.0"),
    };

    public sealed class ApplicationsList : BaseApplicationsViewModel<ApplicationViewModel>
    {
        public ApplicationsList(params (string? Name, bool IsDownloaded)[] applications)
            : base(null!, null!, null!, null!, null!, null!, null!, null!)
        {
            foreach (var (name, isDownloaded) in applications)
            {
                // _originalItems is filled directly in place of the base class's own loading.
                _originalItems.Add(new ApplicationViewModel(null!, null!, null!, null!, null!, null!, null!, null!, null!)
                {
                    Name = name!,
                    IsDownloaded = isDownloaded,
                });
            }
        }
    }

    /// <summary>An interface whose every call is answered by the given function.</summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// Stays null until Of assigns it immediately after the proxy is created.
        /// </summary>
        private Func<MethodInfo, object?[]?, object?> _answer = null!;

        public static T Of(Func<MethodInfo, object?[]?, object?> answer)
        {
            // DispatchProxy.Create returns the interface type, so the proxy is cast through object
            // to reach its answer field.
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy)._answer = answer;
            return proxy;
        }

        /// <summary>
        /// Every member call, property getters included, is answered by the function with the
        /// call's arguments; the returned object must fit the member's return type.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => _answer(targetMethod!, args);
    }
}
