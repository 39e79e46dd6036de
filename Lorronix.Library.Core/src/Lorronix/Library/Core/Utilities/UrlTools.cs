namespace Lorronix.Library.Core.Utilities;

/// <summary>Percent-encodes and decodes URL paths segment by segment, keeping '/' and ':' as they are.</summary>
public static class UrlTools
{
    public static string PathEncode(string path)
        => string.Join('/', path.Split('/').Select(segment => Uri.EscapeDataString(segment).Replace("%3A", ":", StringComparison.Ordinal)));

    public static string PathDecode(string path) => Uri.UnescapeDataString(path);
}

public static class UrlToolsStringExtensions
{
    public static string PathDecode(this string path) => UrlTools.PathDecode(path);
}
