using System.Text;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Quotes the text of a <c>TXT</c> record and unquotes it again. Cloudflare holds the text of a record
///     in quoted strings, where a quote character and a backslash are escaped with a backslash.
/// </summary>
internal static class CloudflareTxt
{
    private const char Quote = '"';
    private const char Escape = '\\';

    /// <summary>
    ///     Quotes a text as one string. A quote character and a backslash get a backslash before them;
    ///     anything else is written as it is.
    /// </summary>
    public static string Quoted(string text)
    {
        // The capacity covers the text and its two quotes, and each escape grows it by one. For
        // example, a"b is stored as "a\"b".
        StringBuilder stored = new StringBuilder(text.Length + 2).Append(Quote);
        foreach (char character in text)
        {
            if (character == Quote || character == Escape)
            {
                stored.Append(Escape);
            }
            stored.Append(character);
        }
        return stored.Append(Quote).ToString();
    }

    /// <summary>
    ///     Unquotes a content made of quoted strings, which may be separated by white space and are joined.
    ///     A backslash must be followed by a quote character or a backslash.
    /// </summary>
    /// <returns>The text, or <see langword="null"/> when the content is not a valid quoted text.</returns>
    public static string? Unquoted(string content)
    {
        var words = new StringBuilder();
        var at = 0;
        while (at < content.Length)
        {
            // White space between quoted strings is skipped.
            if (char.IsWhiteSpace(content[at]))
            {
                at++;
                continue;
            }
            // Any character outside quotes, other than white space, makes the content invalid.
            if (content[at] != Quote)
            {
                return null;
            }
            at++;
            while (true)
            {
                // A string that is never closed is invalid.
                if (at >= content.Length)
                {
                    return null;
                }
                var character = content[at++];
                if (character == Quote)
                {
                    break;
                }
                // A backslash at the end, or before anything but a quote or a backslash, is
                // invalid.
                if (character == Escape && (at >= content.Length || (content[at] != Quote &&
                                                                     content[at] != Escape)))
                {
                    return null;
                }
                if (character == Escape)
                {
                    character = content[at++];
                }
                _ = words.Append(character);
            }
        }
        // Empty or all-white-space content is invalid. A closed empty string such as "" reads as
        // the empty text.
        return words.Length == 0 && content.Trim().Length == 0 ? null : words.ToString();
    }
}
