namespace Lorronix.Library.Localization;

/// <summary>What <see cref="ResxValidator" /> found, each entry a file name with the cultures or keys concerned.</summary>
public class ResxValidationResult
{
    public List<(string FileName, string[] CultureNames)> MissingFileNames { get; } = [];

    public List<(string FileName, string[] Keys)> WrongCaseFileNameKeys { get; } = [];

    public List<(string FileName, string[] Keys)> MissingFileNameKeys { get; } = [];

    public List<(string FileName, string[] Keys)> ExtraFileNameKeys { get; } = [];

    public bool IsValid => MissingFileNames.Count == 0 && WrongCaseFileNameKeys.Count == 0 && MissingFileNameKeys.Count == 0 && ExtraFileNameKeys.Count == 0;
}
