/*
 * Builds a sessions view model filled with sample data across three nested view models: the
 * current session, a list of session applications and a list of active sessions. Every nested view
 * model and item gets null for each constructor dependency and is filled through object
 * initializers. The applications collection is attached to its parent before the parent is
 * assigned to SessionApplications, and the follow-up properties are then read back through that
 * property. Session dates use DateTime.UtcNow and so change with each construction, while
 * application dates are fixed.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignSessionsViewModel : SessionsViewModel
{
    /// <summary>
    /// Sessions and applications share these version constants; an application whose cloud version
    /// is version 2 while its display version is version 1 is the not-updated case.
    /// </summary>
    private const string MockApplicationVersion_1 = "1.0.0.0";
    private const string MockApplicationVersion_2 = "2.0.0.0";
    private const string MockFileSize = "1MB";

    public DesignSessionsViewModel() : base(null, null, null, null, null, null, null, null, null, null, null, null, null)
    {
        // Top-level sample state: a welcome text, no create-session permission and not in a
        // session.
        WelcomeMessage = "Your name";
        HasCreateSessionPermission = false;
        IsInSession = false;

        // The current session is owned by the user, runs in LimitedMultipleUses mode and has an
        // application, with three connections, the connections warning on, and start play shown
        // while stop play is hidden.
        CurrentSessionInformation = new CurrentSessionInformationViewModel(null, null, null, null, null, null, null, null)
        {
            Session = new IndexSessionViewModel
            {
                ApplicationIdentifier = "Application identifier",
                ApplicationName = "Application 1",
                ApplicationVersion = MockApplicationVersion_1,
                IsOwner = true,
                Date = DateTime.UtcNow,
                SessionId = "Session identifier",
                Mode = SessionMode.LimitedMultipleUses,
                HasApplication = true
            },
            SessionConnections = 3,
            ShowSessionConnectionsWarning = true,
            ShowStartPlay = true,
            ShowStopPlay = false
        };

        // Set true alongside the populated SessionApplications built next.
        IsSelectingApplication = true;

        // Holds the application list; loading is off and the AllEndUser filter is set before any
        // items exist.
        SessionApplicationsViewModel sessionApplications = new(null, null, null, null, null, null)
        {
            IsLoadingApplications = false,
            ApplicationsFilter = SessionApplicationsFilter.AllEndUser
        };

        // Six sample applications follow, each with its own mix of download, cloud, update,
        // progress and recent-use flags.
        ObservableCollection<SessionApplicationViewModel> sessionApplicationsCollection = new();

        // A local-only, up-to-date desktop application with every descriptive field set. Its
        // secure display is off, unlike all five others.
        sessionApplicationsCollection.Add(new SessionApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 1",
            Name = "No cloud version available",
            Description = "Application description text",
            AvailableLanguages = new[] { new System.Globalization.CultureInfo("es-ES"), new System.Globalization.CultureInfo("en-US") },
            CreatedBy = "Author",
            CreatedByOrganization = "Organization",
            Tags = new[] { "Tag1", "Tag2", "Tag3" },
            DisplayVersion = MockApplicationVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = false,
            IsDownloadAvailable = false,
            IsUpdated = true,
            CloudFileSize = string.Empty,
            CloudVersion = string.Empty,
            DisplayIsSecureApplication = false,
            ApplicationSupport = ApplicationSupportTypes.DesktopNonVr
        });

        // A VR device application downloaded from cloud, with no cloud version or size.
        sessionApplicationsCollection.Add(new SessionApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 2",
            Name = "No cloud version available (downloaded from cloud)",
            DisplayVersion = MockApplicationVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = true,
            IsDownloadAvailable = false,
            IsUpdated = true,
            CloudFileSize = string.Empty,
            CloudVersion = string.Empty,
            DisplayIsSecureApplication = true,
            ApplicationSupport = ApplicationSupportTypes.VrDevice
        });

        // Not downloaded and at 33.0 download progress. DisplayVersion is null here, so the state
        // includes an application with no local version.
        sessionApplicationsCollection.Add(new SessionApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 3",
            Name = "Not downloaded",
            DisplayVersion = null,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = false,
            IsDownloadedFromCloud = false,
            IsDownloadAvailable = true,
            IsUpdated = false,
            CloudFileSize = MockFileSize,
            CloudVersion = MockApplicationVersion_1,
            DisplayIsSecureApplication = true,
            IsDownloading = true,
            DownloadProgress = 33.0f
        });

        // Downloaded from cloud with matching cloud and display versions, so IsUpdated is true.
        sessionApplicationsCollection.Add(new SessionApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 4",
            Name = "Downloaded and Updated",
            DisplayVersion = MockApplicationVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = true,
            IsDownloadAvailable = true,
            IsUpdated = true,
            CloudFileSize = MockFileSize,
            CloudVersion = MockApplicationVersion_1,
            DisplayIsSecureApplication = true,
        });

        // The only item with IsRecentlyUsed set; otherwise it matches an up-to-date local
        // application that has a cloud version.
        sessionApplicationsCollection.Add(new SessionApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 5",
            Name = "Downloaded, Updated & Recently used",
            DisplayVersion = MockApplicationVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = false,
            IsDownloadAvailable = true,
            IsUpdated = true,
            CloudFileSize = MockFileSize,
            CloudVersion = MockApplicationVersion_1,
            IsRecentlyUsed = true,
            DisplayIsSecureApplication = true,
        });

        // Cloud version 2 against display version 1 gives the not-updated case.
        sessionApplicationsCollection.Add(new SessionApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 6",
            Name = "Downloaded and Not Updated",
            DisplayVersion = MockApplicationVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = true,
            IsDownloadAvailable = true,
            IsUpdated = false,
            CloudFileSize = MockFileSize,
            CloudVersion = MockApplicationVersion_2,
            DisplayIsSecureApplication = true
        });

        // Must be set before the reads below, which query Applications.
        sessionApplications.Applications = sessionApplicationsCollection;

        SessionApplications = sessionApplications;

        // Reads back through SessionApplications; with six items, HasAnyApplication is true.
        SessionApplications.HasAnyApplication = SessionApplications.Applications.Any();
        // Selects "identifier 1", the first item added; the information flag after it starts
        // false.
        SessionApplications.SelectedApplication = SessionApplications.Applications.FirstOrDefault();
        SessionApplications.SelectedApplicationInformationVisible = false;

        // Four active sessions, all owned by the user, that differ in mode, application support,
        // version fields and whether an application is attached.
        ActiveSessions = new ActiveSessionsViewModel(null, null, null, null, null, null)
        {
            Sessions = new ObservableCollection<IndexSessionViewModel>()
            {
                new IndexSessionViewModel
                {
                    // The only session with a DisplayVersion and with ApplicationSupport None. The
                    // fourth session has no application name or version and has HasApplication
                    // false.
                    SessionId = "Session id 1",
                    IsOwner = true,
                    Date = DateTime.UtcNow,
                    ApplicationName = "Application 1",
                    ApplicationVersion = MockApplicationVersion_1,
                    ApplicationSupport = ApplicationSupportTypes.None,
                    DisplayVersion = "1.2.3",
                    Mode = SessionMode.LimitedMultipleUses,
                    HasApplication = true
                },
                new IndexSessionViewModel
                {
                    SessionId = "Session id 2",
                    IsOwner = true,
                    Date = DateTime.UtcNow,
                    ApplicationName = "Application 1",
                    ApplicationVersion = MockApplicationVersion_1,
                    ApplicationSupport = ApplicationSupportTypes.DesktopNonVr,
                    Mode = SessionMode.LimitedSingleUse,
                    HasApplication = true
                },
                new IndexSessionViewModel
                {
                    SessionId = "Session id 3",
                    IsOwner = true,
                    Date = DateTime.UtcNow,
                    ApplicationName = "Application 2",
                    ApplicationVersion = MockApplicationVersion_2,
                    Mode = SessionMode.LimitedMultipleUses,
                    HasApplication = true
                },
                new IndexSessionViewModel
                {
                    SessionId = "Session id 4",
                    IsOwner = true,
                    Date = DateTime.UtcNow,
                    Mode = SessionMode.LimitedMultipleUses,
                    HasApplication = false
                },
            }
        };
    }
}
