using System.Globalization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// One CAA record, split out of the wire's single string made of the three
/// parts. <c>Flags</c> is the flags byte, <c>Tag</c> the property tag and
/// <c>Value</c> the property value.
/// </summary>
internal sealed record CloudflareCaa(int Flags, string Tag, string Value)
{
    /// <summary>The largest value <see cref="Flags"/> can hold.</summary>
    private const int MaxFlags = 255;

    /// <summary>The character a value is wrapped in on the wire.</summary>
    private const char Quote = '"';

    /// <summary>The record the text holds, or <c>null</c> when it is not a well-formed one.</summary>
    public static CloudflareCaa? TryParse(string? text)
    {
        // A null separator splits on any whitespace. Capping the split at three parts keeps the
        // spaces inside the value, and removing empty entries lets runs of spaces sit between the
        // parts.
        string[]? parts = text?.Trim().Split(null as char[], 3, StringSplitOptions.RemoveEmptyEntries);
        // NumberStyles.None rejects signs and spaces, so "-1" or "+0" fail, and so do flags above
        // 255. The tag must be ASCII letters or digits.
        if (parts is not { Length: 3 }
            || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int flags)
            || flags > MaxFlags
            || !parts[1].All(char.IsAsciiLetterOrDigit))
        {
            return null;
        }
        string slot = parts[2].Trim();
        // A quoted value may hold spaces but no inner quote. An unquoted one must be a single run
        // with neither a quote nor whitespace.
        bool quoted = slot.Length >= 2 && slot[0] == Quote && slot[^1] == Quote;
        string value = quoted ? slot[1..^1] : slot;
        bool wellFormed = quoted ? !value.Contains(Quote) : value.All(character => character != Quote && !char.IsWhiteSpace(character));
        // The tag is lowered so "ISSUE" and "issue" give equal records. The value keeps its case.
        return wellFormed ? new CloudflareCaa(flags, parts[1].ToLowerInvariant(), value) : null;
    }

    /// <summary>Back to the three parts, with the value always quoted.</summary>
    public string ToText() => string.Create(CultureInfo.InvariantCulture, $"{Flags} {Tag} {Quote}{Value}{Quote}");
}
