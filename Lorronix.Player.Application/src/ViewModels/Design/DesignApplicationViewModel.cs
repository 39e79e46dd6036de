/*
 * Fills a single application view model with fixed sample values after passing null for every
 * constructor dependency: description, languages, tags, version, size, authorship, engine and
 * download flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Wpf.ViewModels;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignApplicationViewModel : ApplicationViewModel
{
    public DesignApplicationViewModel() : base(null, null, null, null, null, null, null, null, null)
    {
        Identifier = "identifier 1";
        Name = "No cloud version available";
        Description = "Application description text";
        // Two cultures and three tags give lists with several entries rather than one.
        AvailableLanguages = new[] { new CultureInfo("es-ES"), new CultureInfo("en-US") };
        Tags = new[] { "Tag1", "Tag2", "Tag3" };
        DisplayVersion = "1.0.0.0";
        DisplayDate = new DateTime(2026, 01, 01, 0, 0, 0, DateTimeKind.Utc);
        DisplayFileSize = "1MB";
        CreatedBy = "Author 1";
        CreatedByOrganization = "Organization";
        DisplayIsSecureApplication = true;
        // All three download flags are true, which gives a downloaded-from-cloud state that also
        // has a download available.
        IsDownloaded = true;
        IsDownloadAvailable = true;
        IsDownloadedFromCloud = true;
        DisplayEngine = "Unity";
        LorronixVersion = "1.2.3";
    }
}
