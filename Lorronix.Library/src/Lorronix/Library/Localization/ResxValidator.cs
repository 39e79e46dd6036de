/*
 * Checks resx files, grouped by base name, against a required culture list and the en-US fallback
 * file. For each group it reports cultures that have no file, then compares every other culture's
 * keys with the fallback keys for missing and extra entries, and flags keys that are not
 * PascalCase. All findings accumulate in one ResxValidationResult, each keyed by a file name
 * rebuilt from the base name, an optional culture and ".resx". The group provider is a static
 * settable property, so replacing it changes the source for every later call.
 */
using System.IO.Abstractions;

namespace Lorronix.Library.Localization;

public static class ResxValidator
{
    public const string FallbackCultureName = "en-US";
    public static IResxGroupsProvider ResxGroupProvider { get; set; } = new ResxGroupsProvider(new FileSystem());

    public static ResxValidationResult Validate(IEnumerable<string> availableCultureNames, string searchDirectoryPath)
    {
        // No optional cultures are passed, so every available culture must have a file in each
        // group.
        return Validate(availableCultureNames, [], searchDirectoryPath);
    }

    public static ResxValidationResult Validate(
        IEnumerable<string> availableCultureNames,
        IEnumerable<string> optionalCultureNames,
        string searchDirectoryPath)
    {
        ResxValidationResult validationResult = new();

        // Each key is the base file name used in the reported names, and its list holds the
        // culture files with their Language and Strings.
        IDictionary<string, IList<ResxGroup>> resxGroups = ResxGroupProvider.GetGroups(searchDirectoryPath);

        foreach (KeyValuePair<string, IList<ResxGroup>> resxGroup in resxGroups)
        {
            string[] fileCultureNames = [.. resxGroup.Value.Select(g => g.Language)];
            CheckMissingFileNames(validationResult, fileCultureNames, availableCultureNames, optionalCultureNames,
                resxGroup.Key);

            // First throws InvalidOperationException when a group has no file whose language is
            // exactly en-US; because the match is ordinal, en-us does not count.
            string[] fallbackFileKeys =
            [
                ..resxGroup.Value.First(g => g.Language.Equals(FallbackCultureName, StringComparison.Ordinal))
                    .Strings.Keys
            ];
            CheckWrongCaseFallbackFileKeys(validationResult, fallbackFileKeys, resxGroup.Key);

            IEnumerable<ResxGroup> nonFallbackGroups =
                resxGroup.Value.Where(g => !g.Language.Equals(FallbackCultureName, StringComparison.Ordinal));

            foreach (ResxGroup resxFile in nonFallbackGroups)
            {
                string[] fileKeys = [.. resxFile.Strings.Keys];

                CheckMissingStringKeys(validationResult, fallbackFileKeys, fileKeys, resxGroup.Key, resxFile.Language);
                CheckWrongCaseFileKeys(validationResult, fileKeys, resxGroup.Key, resxFile.Language);
                CheckExtraStringKeys(validationResult, fallbackFileKeys, fileKeys, resxGroup.Key, resxFile.Language);
            }
        }

        return validationResult;
    }

    private static void CheckMissingFileNames(
        ResxValidationResult validationResult,
        IEnumerable<string> fileCultureNames,
        IEnumerable<string> availableCultureNames,
        IEnumerable<string> optionalCultureNames,
        string fileName)
    {
        // Example: with available cultures en-US, de-DE and fr-FR and files for en-US and de-DE,
        // fr-FR is left and is reported under Name.resx unless fr-FR is optional. Except also
        // drops duplicate names.
        string[] notFitFiles =
        [
            ..availableCultureNames.Except(fileCultureNames, StringComparer.Ordinal)
                .Except(optionalCultureNames, StringComparer.Ordinal)
        ];
        if (notFitFiles.Length > 0)
        {
            validationResult.MissingFileNames.Add((fileName + ".resx", notFitFiles));
        }
    }

    private static void CheckWrongCaseFallbackFileKeys(
        ResxValidationResult validationResult,
        IEnumerable<string> fallbackFileKeys,
        string fileName)
    {
        // A key is flagged when ToPascalCase changes it: save_button becomes SaveButton and is
        // flagged, while SaveButton stays the same.
        string[] notFitCaseKeys = [.. fallbackFileKeys.Where(k => !k.Equals(StringExtensions.ToPascalCase(k), StringComparison.Ordinal))];
        if (notFitCaseKeys.Length > 0)
        {
            validationResult.WrongCaseFileNameKeys.Add((fileName + ".resx", notFitCaseKeys));
        }
    }

    private static void CheckMissingStringKeys(
        ResxValidationResult validationResult,
        IEnumerable<string> fallbackFileKeys,
        IEnumerable<string> fileKeys,
        string fileName,
        string language)
    {
        // Lists keys present in en-US but absent from this culture. The comparison is
        // case-sensitive, so a key that differs only in case counts as missing here and also as
        // extra in CheckExtraStringKeys.
        string[] notFitKeys = [.. fallbackFileKeys.Except(fileKeys, StringComparer.Ordinal)];
        if (notFitKeys.Length > 0)
        {
            validationResult.MissingFileNameKeys.Add((fileName + "." + language + ".resx", notFitKeys));
        }
    }

    private static void CheckWrongCaseFileKeys(
        ResxValidationResult validationResult,
        IEnumerable<string> fileKeys,
        string fileName,
        string language)
    {
        string[] notFitCaseKeys = [.. fileKeys.Where(k => !k.Equals(StringExtensions.ToPascalCase(k), StringComparison.Ordinal))];
        if (notFitCaseKeys.Length > 0)
        {
            validationResult.WrongCaseFileNameKeys.Add((fileName + "." + language + ".resx", notFitCaseKeys));
        }
    }

    private static void CheckExtraStringKeys(
        ResxValidationResult validationResult,
        string[] fallbackFileKeys,
        string[] fileKeys,
        string fileName,
        string language)
    {
        // This is the reverse difference: keys this culture has that the fallback lacks.
        string[] invalidKeys = [.. fileKeys.Except(fallbackFileKeys, StringComparer.Ordinal)];
        if (invalidKeys.Length > 0)
        {
            validationResult.ExtraFileNameKeys.Add((fileName + "." + language + ".resx", invalidKeys));
        }
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    private static class StringExtensions
    {
        private static readonly char[] s_delimiters = [' ', '-', '_'];

        public static string ToPascalCase(string source)
        {
            ArgumentNullException.ThrowIfNull(source);
            // (char)0 is not a delimiter, so every space, hyphen and underscore is dropped, and
            // the handler upper-cases the first character of each word.
            return SymbolsPipe(source, (char)0, (s, _) => [char.ToUpperInvariant(s)]);
        }

        private static string SymbolsPipe(string source, char mainDelimiter,
            Func<char, bool, char[]> newWordSymbolHandler)
        {
            System.Text.StringBuilder sb = new();
            bool isWordStart = true;
            bool hasDelimiter = true;
            for (int i = 0; i < source.Length; i++)
            {
                char symbol = source[i];
                // A delimiter ends the current word; one equal to mainDelimiter is kept and the
                // others are removed.
                if (s_delimiters.Contains(symbol))
                {
                    if (symbol == mainDelimiter)
                    {
                        sb.Append(symbol);
                        hasDelimiter = true;
                    }

                    isWordStart = true;
                    continue;
                }

                // Other punctuation is kept and also starts a new word, so ab.cd becomes Ab.Cd.
                if (!char.IsLetterOrDigit(symbol))
                {
                    sb.Append(symbol);
                    hasDelimiter = true;
                    isWordStart = true;
                    continue;
                }

                // Existing capitals go through the handler too, and letters after a word start
                // keep their case: my_KEY becomes MyKEY.
                if (isWordStart || char.IsUpper(symbol))
                {
                    sb.Append(newWordSymbolHandler(symbol, hasDelimiter));
                    hasDelimiter = false;
                    isWordStart = false;
                    continue;
                }

                sb.Append(symbol);
            }

            return sb.ToString();
        }
    }
}
