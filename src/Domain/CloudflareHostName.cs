namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// Checking and folding host name text — for domains, zone names, and the names of records
    /// inside them.
    ///
    /// Names are folded to lowercase so that comparing what was asked for against what came back
    /// does not depend on case.
    /// </summary>
    internal static class CloudflareHostName
    {
        /// <summary>
        /// The bare zone apex.
        /// </summary>
        public const string Apex = "@";

        private const string Wildcard = "*";
        private const char Dot = '.';

        /// <summary>
        /// True when <paramref name="label"/> is one DNS label — letters, digits and hyphens, not
        /// starting or ending with a hyphen, 1..63 characters.
        /// </summary>
        public static bool IsLabel(string label)
        {
            if (label.Length is < CloudflareLimits.MinLength or > CloudflareLimits.MaxLabelLength || label[0] == '-' || label[^1] == '-')
            {
                return false;
            }

            // This is ASCII only, so an internationalised name must already be in its xn-- form.
            // Underscores are refused here.
            return label.All(character => char.IsAsciiLetterOrDigit(character) || character == '-');
        }

        /// <summary>
        /// Normalises text into a lowercase name without the trailing dot a zone is sometimes
        /// written with, or returns <c>null</c> if it is not a name of at least two labels.
        /// </summary>
        public static string? Normalize(string? text)
        {
            // Padding is trimmed before the dots, and every trailing dot goes, so "Example.COM. "
            // becomes "example.com". Text that is empty after trimming gives null.
            var name = text?.Trim().TrimEnd(Dot).ToLowerInvariant();
            if (string.IsNullOrEmpty(name) || name.Length > CloudflareLimits.MaxNameLength)
            {
                return null;
            }

            // A leading, trailing or doubled dot leaves an empty label, which IsLabel rejects. At
            // least two labels are needed, so a bare "com" is refused.
            var labels = name.Split(Dot);
            return labels.Length >= 2 && labels.All(IsLabel) ? name : null;
        }

        /// <summary>
        /// True when <paramref name="host"/> can be a record's own name — the apex, or one or more
        /// labels that may also hold underscores or be a wildcard.
        ///
        /// This is laxer than <see cref="IsLabel"/>.
        /// </summary>
        public static bool IsRecordName(string? host)
        {
            // The host is not trimmed or lowercased here. Upper case passes, and Qualify
            // lowercases it later.
            if (string.IsNullOrEmpty(host) || host.Length > CloudflareLimits.MaxNameLength)
            {
                return false;
            }

            if (host == Apex)
            {
                return true;
            }

            var labels = host.Split(Dot);
            return labels.All(IsRecordLabel);
        }

        /// <summary>
        /// The record name with its zone on the end — <c>@</c> becomes the zone itself, anything
        /// else is lowercased and gains a dot and the zone.
        /// </summary>
        public static string Qualify(string host, string zone)
        {
            return host == Apex ? zone : $"{host.ToLowerInvariant()}{Dot}{zone}";
        }

        /// <summary>
        /// The inverse of <see cref="Qualify"/>: the record part of a name Cloudflare echoed back,
        /// or <c>null</c> when it is outside the zone.
        /// </summary>
        public static string? Relative(string name, string zone)
        {
            // Only the name is lowercased, so a zone with capitals never matches.
            var normalized = name.ToLowerInvariant();
            if (normalized == zone)
            {
                return Apex;
            }

            var suffix = $"{Dot}{zone}";
            // A name equal to the suffix, such as ".example.com", gives null rather than an empty
            // record name.
            if (normalized.Length <= suffix.Length || !normalized.EndsWith(suffix, StringComparison.Ordinal))
            {
                return null;
            }

            return normalized[..^suffix.Length];
        }

        private static bool IsRecordLabel(string label)
        {
            // && binds tighter than ||, so "*" skips the length and character checks. A "*" inside
            // a longer label is still refused.
            return label == Wildcard
                || label.Length is >= CloudflareLimits.MinLength and <= CloudflareLimits.MaxLabelLength
                && label.All(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');
        }
    }
}
