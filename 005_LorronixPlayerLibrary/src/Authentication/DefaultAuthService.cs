namespace Lorronix.Player.Library.Authentication;

internal sealed class DefaultAuthService : IAuthService
{
    public string GetLogoWord()
    {
        return GetFirstWordInCapitals(Data.User);
    }

    /// <summary>
    /// Returns only the first character uppercased, not a whole word; null or empty text yields
    /// "U".
    /// </summary>
    private static string GetFirstWordInCapitals(string text)
    {
        string firstWord = "U";

        if (!string.IsNullOrEmpty(text) && text.Length > 0)
        {
            firstWord = text[..1];
            firstWord = firstWord.ToUpperInvariant();
        }

        return firstWord;
    }

    public AuthData Data { get; } = new();
}
