// Stand-in for the RandomFriendlyNameGenerator package (not served): random adjective and noun
// picked from small built-in word lists.
using System.Security.Cryptography;
using System.Text;

namespace RandomFriendlyNameGenerator;

[Flags]
public enum IdentifierComponents
{
    None = 0,
    Adjective = 1,
    Noun = 2,
}

public static class NameGenerator
{
    public static IdentifierGenerator Identifiers { get; } = new();
}

public sealed class IdentifierGenerator
{
    private static readonly string[] s_adjectives =
    [
        "Agile", "Amber", "Bold", "Brave", "Bright", "Calm", "Clever", "Cosmic", "Crimson", "Curious",
        "Daring", "Eager", "Gentle", "Golden", "Happy", "Hidden", "Jolly", "Keen", "Lively", "Lucky",
        "Mighty", "Misty", "Noble", "Polar", "Proud", "Quick", "Quiet", "Rapid", "Silent", "Silver",
        "Smart", "Solar", "Swift", "Sunny", "Tidy", "Vivid", "Wild", "Wise", "Witty", "Young",
    ];

    private static readonly string[] s_nouns =
    [
        "Badger", "Bear", "Beaver", "Bison", "Condor", "Crane", "Dolphin", "Eagle", "Falcon", "Fox",
        "Gecko", "Hawk", "Heron", "Ibex", "Jaguar", "Koala", "Lemur", "Lion", "Lynx", "Marten",
        "Moose", "Narwhal", "Otter", "Owl", "Panda", "Panther", "Penguin", "Puma", "Raven", "Robin",
        "Salmon", "Seal", "Sparrow", "Tiger", "Toucan", "Turtle", "Walrus", "Whale", "Wolf", "Zebra",
    ];

    public string Get(IdentifierComponents components)
    {
        var builder = new StringBuilder();
        if (components.HasFlag(IdentifierComponents.Adjective))
            builder.Append(s_adjectives[RandomNumberGenerator.GetInt32(s_adjectives.Length)]);
        if (components.HasFlag(IdentifierComponents.Noun))
            builder.Append(s_nouns[RandomNumberGenerator.GetInt32(s_nouns.Length)]);
        return builder.ToString();
    }
}
