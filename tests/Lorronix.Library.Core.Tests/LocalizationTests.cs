/*
 * Tests the localization setup. AddLorronixLocalization, given the current, default and available
 * locales, yields a localizer that returns the app's Spanish resx strings for es-ES, English text
 * for a key that comes back untranslated, formatted arguments, and the key itself for missing
 * entries. ResxValidator is run over minimal resx files written into a temp directory, with a Menu
 * subfolder as a second resource group.
 */
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Lorronix.Library.Localization;
using Xunit;

namespace Lorronix.Library.Core.Tests;

public class LocalizationTests
{
    [Fact]
    public void StringLocalizer_ReadsTheAppsResxStrings_ForTheCurrentCulture()
    {
        // The culture is set before the localizer is resolved, because the Spanish lookups depend
        // on it.
        CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
        var configuration = TestServers.Configuration(("Configuration:Locale", "es-ES"), ("Configuration:DefaultLocale", "en-US"),
            ("Configuration:AvailableLocales:0", "en-US"), ("Configuration:AvailableLocales:1", "es-ES"));
        var services = TestServers.CoreServices(configuration);
        services.AddLorronixLocalization(configuration);
        using var provider = services.BuildServiceProvider();

        var localizer = provider.GetRequiredService<IStringLocalizer>();
        Assert.Equal("Vale", localizer["General_Ok"]);
        Assert.Equal("Cancel", localizer["General_Cancel"]);
        Assert.Equal("Bienvenido, Ana", localizer["General_Welcome", "Ana"]);
        // A localizer made for an explicit culture ignores the current UI culture.
        Assert.Equal("OK", provider.GetRequiredService<ILorronixStringLocalizerFactory>().Create(new CultureInfo("en-US"))["General_Ok"]);

        var missing = localizer["General_Missing"];
        Assert.True(missing.ResourceNotFound);
        // A missing key returns its own name, flagged with ResourceNotFound.
        Assert.Equal("General_Missing", missing.Value);
    }

    [Fact]
    public void ResxValidator_ReportsMissingFilesAndKeys_ExtraKeys_AndKeysNotInPascalCase()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        WriteResx(Path.Combine(directory, "General.resx"), "Ok", "bad_key");
        WriteResx(Path.Combine(directory, "General.es-ES.resx"), "Ok", "Extra");
        Directory.CreateDirectory(Path.Combine(directory, "Menu"));
        WriteResx(Path.Combine(directory, "Menu", "Menu.resx"), "Sessions");

        // eu-ES is in the second list, and the results show it isn't reported. Menu lacks only its
        // es-ES file, and General has no eu-ES file either.
        var result = ResxValidator.Validate(["en-US", "es-ES", "eu-ES"], ["eu-ES"], directory);

        Assert.False(result.IsValid);
        Assert.Equal("Menu.resx: es-ES", Describe(result.MissingFileNames));
        Assert.Equal("General.resx: bad_key", Describe(result.WrongCaseFileNameKeys));
        // bad_key fails the case check in the neutral file and, being absent from the Spanish
        // file, is reported missing there too.
        Assert.Equal("General.es-ES.resx: bad_key", Describe(result.MissingFileNameKeys));
        Assert.Equal("General.es-ES.resx: Extra", Describe(result.ExtraFileNameKeys));
    }

    /// <summary>
    /// Flattens the result lists into one string so that a single equality check covers file names
    /// and keys.
    /// </summary>
    private static string Describe(List<(string FileName, string[] Names)> entries)
        => string.Join("; ", entries.Select(entry => entry.FileName + ": " + string.Join(',', entry.Names)));

    /// <summary>
    /// Each key is written with itself as its value, in the data/value layout that resx uses.
    /// </summary>
    private static void WriteResx(string path, params string[] keys)
        => File.WriteAllText(path, $"<root>{string.Concat(keys.Select(key => $"<data name=\"{key}\"><value>{key}</value></data>"))}</root>");
}
