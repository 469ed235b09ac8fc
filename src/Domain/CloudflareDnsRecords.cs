using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// Which of the host's record types the zone holds, and what counts as the
/// same record.
/// </summary>
/// <remarks>
/// <see cref="Same"/> compares name, type, value and MX priority;
/// <see cref="Satisfies"/> also checks the TTL, the proxied flag and the
/// comment that were asked for.
/// </remarks>
internal static class CloudflareDnsRecords
{
    /// <summary>The record types the zone can hold.</summary>
    public static bool IsSupported(RegistrarDnsRecordType type) =>
                    type is RegistrarDnsRecordType.A
             or     RegistrarDnsRecordType.AAAA
             or     RegistrarDnsRecordType.CAA
             or     RegistrarDnsRecordType.CNAME
             or     RegistrarDnsRecordType.MX
             or     RegistrarDnsRecordType.NS
             or     RegistrarDnsRecordType.TXT;

    /// <summary>The types Cloudflare's proxy can stand in front of.</summary>
    public static bool IsProxyable(RegistrarDnsRecordType type) => type is RegistrarDnsRecordType.A or RegistrarDnsRecordType.AAAA or RegistrarDnsRecordType.CNAME;

    /// <summary>
    /// A supported type, a valid record name, a non-blank value, and for a CAA
    /// record a value that parses.
    /// </summary>
    public static bool IsFindable(RegistrarDnsRecord record) =>
             IsSupported(record.Type)
         && CloudflareHostName.IsRecordName(record.Host)
         && !string.IsNullOrWhiteSpace(record.Value)
         && (record.Type != RegistrarDnsRecordType.CAA || CloudflareCaa.TryParse(record.Value) is not null);

    /// <summary>
    /// <see cref="IsFindable"/> and the rest of a line the zone can hold: a TTL
    /// of 0 (automatic) or 60 to 86400, an MX priority of 0 to 65535, and
    /// proxying only on a proxyable type with an automatic TTL.
    /// </summary>
    public static bool IsAcceptable(RegistrarDnsRecord record) =>
             IsFindable(record)
         && record.Ttl is 0 or >= CloudflareLimits.MinTtl and <= CloudflareLimits.MaxTtl
         && (record.Type != RegistrarDnsRecordType.MX || record.Priority is >= 0 and <= CloudflareLimits.MaxPriority)
         && (record.Proxied != true || (IsProxyable(record.Type) && record.Ttl == 0));

    /// <summary>Same type, same name.</summary>
    public static bool InSameSet(RegistrarDnsRecord first, RegistrarDnsRecord second) => first.Type == second.Type && string.Equals(first.Host, second.Host, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Whether <paramref name="first"/> and <paramref name="second"/> are the
    /// same line: equal name, type, value, and priority for MX records.
    /// </summary>
    /// <remarks>
    /// TXT values are compared exactly, CAA values as their parsed parts, and
    /// other values without regard to case, surrounding whitespace or trailing
    /// dots.
    /// </remarks>
    public static bool Same(RegistrarDnsRecord first, RegistrarDnsRecord second)
    {
        // A different type or name is never the same line. Names are compared ignoring case, but
        // trailing dots on the name are not trimmed.
        if (!InSameSet(first, second))
        {
            return false;
        }
        // Priority only counts for MX. For every other type it is ignored.
        if (first.Type == RegistrarDnsRecordType.MX && first.Priority != second.Priority)
        {
            return false;
        }
        // Case and spaces inside a TXT value are part of its data, so the text must match exactly.
        if (first.Type == RegistrarDnsRecordType.TXT)
        {
            return string.Equals(first.Value, second.Value, StringComparison.Ordinal);
        }
        if (first.Type == RegistrarDnsRecordType.CAA)
        {
            CloudflareCaa? caa = CloudflareCaa.TryParse(first.Value);
            // A CAA value that doesn't parse is never the same as anything, not even an identical
            // string. '0 ISSUE ca' and '0 issue "ca"' are the same line.
            return caa is not null && caa == CloudflareCaa.TryParse(second.Value);
        }
        // Other values compare after trimming whitespace and trailing dots, ignoring case, so
        // "Mail.Example.com." equals "mail.example.com".
        return string.Equals(Plain(first.Value), Plain(second.Value), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// <c>true</c> when <paramref name="held"/> is the line <paramref name="wanted"/>
    /// names: the same line, the TTL asked for unless it was automatic, the
    /// proxied flag asked for on a proxyable type, and the comment asked for.
    /// </summary>
    public static bool Satisfies(RegistrarDnsRecord held, RegistrarDnsRecord wanted)
    {
        // An automatic TTL (0) accepts any held TTL. A null proxied flag, or a non-proxyable type,
        // skips the proxy check. A null comment skips the comment check, while an empty one
        // matches a held null.
        return Same(held, wanted)
            && (wanted.Ttl == 0 || held.Ttl == wanted.Ttl)
            && (wanted.Proxied is null || !IsProxyable(wanted.Type) || held.Proxied == wanted.Proxied)
            && (wanted.Comment is null || string.Equals(held.Comment ?? string.Empty, wanted.Comment, StringComparison.Ordinal));
    }

    /// <summary>
    /// The value without surrounding whitespace or trailing dots, so an
    /// absolute and a relative name compare equal.
    /// </summary>
    private static string Plain(string value) => value.Trim().TrimEnd('.');
}
