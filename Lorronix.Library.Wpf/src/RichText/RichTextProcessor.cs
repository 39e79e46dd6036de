/*
 * Finds [url="…"]label[/url] markup in text and returns one LinkTextElement per match, with its
 * label and character offsets. Null or empty text gives an empty sequence.
 */
using System.Text.RegularExpressions;

namespace Lorronix.Library.Wpf.RichText;

public static partial class RichTextProcessor
{
    public static IEnumerable<RichTextElement> Process(string text)
    {
        if (string.IsNullOrEmpty(text)) return [];

        return GetLinks(text);
    }

    /// <summary>
    /// The lazy label match makes adjacent tags separate matches, and "." does not cross line
    /// breaks; each match times out after 1000 ms.
    /// </summary>
    [GeneratedRegex("\\[url\\=\"(?<link>[^\"]+)\"\\](?<text>.*?)\\[/url\\]", RegexOptions.Compiled, 1000)]
    private static partial Regex LinksUrlRegex { get; }

    private static List<LinkTextElement> GetLinks(string text)
    {
        List<LinkTextElement> elements = [];
        foreach (var match in LinksUrlRegex.Matches(text).Cast<Match>())
        {
            var link = match.Groups["link"].Value;
            var label = match.Groups["text"].Value;
            var startPoint = match.Index;
            // EndPoint is exclusive. Example: in "a [url=\"x\"]b[/url]" the match starts at 2 with
            // length 16, so EndPoint is 18.
            var endPoint = match.Index + match.Length;
            elements.Add(new LinkTextElement(link, label, startPoint, endPoint));
        }
        return elements;
    }
}
