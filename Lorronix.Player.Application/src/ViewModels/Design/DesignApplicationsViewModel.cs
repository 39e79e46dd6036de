/*
 * Builds an applications list view model that holds five sample applications, each in a different
 * download and update state, with editing allowed and the Recent filter chosen. The list and each
 * item get null for all constructor dependencies, so only the property values set here give them
 * their state. The collection is assigned to Items first, and the selection and HasAnyApplication
 * are then read from Items, so those steps must stay in that order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Applications.ApplicationSupport;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignApplicationsViewModel : ApplicationsViewModel
{
    /// <summary>
    /// Items share these version strings so their display and cloud versions can be compared: equal
    /// values go with IsUpdated true, and differing ones with false.
    /// </summary>
    private const string MockVersion_1 = "1.0.0.0";
    private const string MockVersion_2 = "2.0.0.0";
    private const string MockFileSize = "1MB";

    public DesignApplicationsViewModel() : base(null, null, null, null, null, null, null, null)
    {
        CanEdit = true;
        Filter = ApplicationsFilter.Recent;

        ObservableCollection<ApplicationViewModel> applications = new();

        // Local-only case: downloaded but not from cloud, with no download available and an empty
        // cloud size and version. It is the only item with the full set of descriptive fields.
        applications.Add(new ApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 1",
            Name = "No cloud version available",
            Description = "Application description text",
            AvailableLanguages = new[] { new CultureInfo("es-ES"), new CultureInfo("en-US") },
            Tags = new[] { "Tag1", "Tag2", "Tag3" },
            DisplayVersion = MockVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = false,
            IsDownloadAvailable = false,
            IsUpdated = true,
            CloudFileSize = string.Empty,
            CloudVersion = string.Empty,
            ApplicationSupport = ApplicationSupportTypes.DesktopNonVr,
            CreatedBy = "Author",
            CreatedByOrganization = "Organization",
        });

        // Same version state as the first item, but downloaded from cloud, with a long name and VR
        // device support.
        applications.Add(new ApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 2",
            Name = "No cloud version available (downloaded from cloud) longer name longer name",
            DisplayVersion = MockVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadedFromCloud = true,
            IsDownloadAvailable = false,
            IsUpdated = true,
            CloudFileSize = string.Empty,
            CloudVersion = string.Empty,
            DisplayIsSecureApplication = true,
            ApplicationSupport = ApplicationSupportTypes.VrDevice,
        });

        // Not downloaded and part-way through a download at 33.0 progress, with cloud size and
        // version filled in.
        applications.Add(new ApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 3",
            Name = "Not downloaded",
            DisplayVersion = MockVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = false,
            IsDownloadAvailable = true,
            IsUpdated = false,
            CloudFileSize = MockFileSize,
            CloudVersion = MockVersion_1,
            DisplayIsSecureApplication = true,
            CreatedBy = "Author 2",
            IsDownloading = true,
            DownloadProgress = 33.0f
        });

        // Up-to-date case: the cloud version equals the display version and IsUpdated is true.
        applications.Add(new ApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 4",
            Name = "Downloaded and Updated",
            DisplayVersion = MockVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadAvailable = true,
            IsUpdated = true,
            CloudFileSize = MockFileSize,
            CloudVersion = MockVersion_1,
            DisplayIsSecureApplication = true
        });

        // The cloud version is MockVersion_2 against a display MockVersion_1, which matches
        // IsUpdated false.
        applications.Add(new ApplicationViewModel(null, null, null, null, null, null, null, null, null)
        {
            Identifier = "identifier 5",
            Name = "Downloaded and Not Updated",
            DisplayVersion = MockVersion_1,
            DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc),
            DisplayFileSize = MockFileSize,
            IsDownloaded = true,
            IsDownloadAvailable = true,
            IsUpdated = false,
            CloudFileSize = MockFileSize,
            CloudVersion = MockVersion_2,
            DisplayIsSecureApplication = true
        });

        Items = applications;
        // FirstOrDefault picks "identifier 1" here; on an empty list it would give null.
        SelectedApplication = Items.FirstOrDefault();
        // The selection is made, but its information flag starts false.
        SelectedApplicationInformationVisible = false;
        // Evaluates to true with the five items added above.
        HasAnyApplication = Items.Any();
    }
}
