namespace Lorronix.Library.Localization;

/// <summary>One culture's .resx file of a group: its culture name and its strings by key.</summary>
public class ResxGroup
{
    public required string Language { get; init; }

    public required IDictionary<string, string> Strings { get; init; }
}
