/*
 * Translate defers to LocalizationService, which returns a missing key unchanged.
 * ToLowerWithUnderscores splits Pascal or camel case into underscored lower-case words.
 */
using System.Text;

public static class StringExtentions
{
    /// <summary>
    /// The localized text for this key.
    /// </summary>
    public static string Translate(this string key)
    {
        return LocalizationService.Instance.GetTextByKey(key);
    }

    /// <summary>
    /// "AgeTeenager" becomes "age_teenager".
    /// </summary>
    public static string ToLowerWithUnderscores(this string text)
    {
        var result = new StringBuilder(text.Length + 4);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // Underscores go only after a lower-case letter or digit, so runs of capitals stay
            // joined: "HTTPCode" gives "httpcode".
            if (char.IsUpper(c) && i > 0 && (char.IsLower(text[i - 1]) || char.IsDigit(text[i - 1])))
            {
                result.Append('_');
            }
            result.Append(char.ToLowerInvariant(c));
        }
        return result.ToString();
    }
}
