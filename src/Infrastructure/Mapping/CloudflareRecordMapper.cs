using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Moves a DNS record across the registrar boundary. It reads the wire shape and builds the request body.
///     A record Cloudflare sends that cannot be read fails with
///     <see cref="CloudflareUnavailableException.Unexpected(string, string, int?)"/>, so it reaches the panel
///     as an <see cref="RegistrarUnavailableException"/>.
///     Which record types the panel manages is the business of
///     <see cref="CloudflareDnsRecords"/>.
/// </summary>
internal static class CloudflareRecordMapper
{
    /// <summary>Creates the wire form of a record. A <c>CAA</c> record is sent as structured data instead of content.</summary>
    /// <exception cref="InvalidOperationException">Raised when <paramref name="record"/> is a <c>CAA</c> whose <c>Value</c> cannot be parsed.</exception>
    /// <exception cref="ArgumentOutOfRangeException">Raised when <paramref name="record"/>'s <c>Type</c> is not a supported type.</exception>
    public static CloudflareRecordBodyWire ToBody(CloudflareZone zone, RegistrarDnsRecord record)
    {
        // The CAA value is parsed before anything else, so a value that cannot be parsed throws
        // before a body exists. A CAA sends its parts as Data and no Content.
        CloudflareCaa? caa = record.Type == RegistrarDnsRecordType.CAA
            ? CloudflareCaa.TryParse(record.Value) ?? throw new InvalidOperationException("The value of a CAA record is not accepted.")
            : null;
        // An unsupported type finds no pair in WordOf. The default pair's null key then makes it
        // throw ArgumentOutOfRangeException.
        string word = WordOf(record.Type);
        // The panel's automatic TTL of 0 goes out as Cloudflare's 1, so 0 becomes 1 and 300 stays
        // 300. Priority is sent only for MX. Proxied is sent only for types CloudflareDnsRecords
        // calls proxyable, and is null otherwise.
        return new CloudflareRecordBodyWire(
            Type: word,
            Name: CloudflareHostName.Qualify(record.Host, zone.Name.Name),
            Content: caa is null ? ContentOf(record) : null,
            Ttl: record.Ttl == 0 ? CloudflareLimits.AutomaticTtl : record.Ttl,
            Priority: record.Type == RegistrarDnsRecordType.MX ? record.Priority : null,
            Proxied: CloudflareDnsRecords.IsProxyable(record.Type) ? record.Proxied : null,
            Comment: record.Comment,
            Data: caa is null ? null : new CloudflareCaaDataWire(caa.Flags, caa.Tag, caa.Value));
    }

    /// <summary>
    ///     Reads a record out of the wire form. A record of an unsupported type does not belong to the panel and is
    ///     <see langword="null"/>.
    /// </summary>
    /// <exception cref="CloudflareUnavailableException">
    ///     With <see cref="CloudflareFailureKind.Unexpected"/> when a supported record is
    ///     missing <c>id</c>, <c>name</c>, <c>content</c>, <c>ttl</c> or, for an MX, <c>priority</c>, or its
    ///     <c>TXT</c> content is not quoted.
    /// </exception>
    public static RegistrarDnsRecord? FromWire(string operation, CloudflareZone zone, CloudflareRecordWire wire)
    {
        // An unsupported type returns null before the identifier is checked. A record the panel
        // does not manage therefore never fails the read, even with a broken id.
        if (wire.Type is null || !Types.TryGetValue(wire.Type, out RegistrarDnsRecordType type)) return null;
        if (wire.Id is not { } id || !CloudflareConnection.IsIdentifier(id))
            throw CloudflareUnavailableException.Unexpected(operation, "a record has no usable identifier");
        string? name = wire.Name is null ? null : CloudflareHostName.Relative(wire.Name, zone.Name.Name);
        // A CAA takes its content from the structured data and ignores wire.Content. CaaText
        // throws on its own when that data is incomplete.
        string? content = type == RegistrarDnsRecordType.CAA ? CaaText(operation, wire.Data) : wire.Content;
        if (name is null || content is null || wire.Ttl is not { } ttl)
            throw CloudflareUnavailableException.Unexpected(operation, "a record lacks its name, its content or its time to live");
        // Quoted strings are joined, so content "a" "b" reads as ab.
        string value = type == RegistrarDnsRecordType.TXT ? CloudflareTxt.Unquoted(content)
                                                                ?? throw CloudflareUnavailableException.Unexpected(operation, "a text record is not quoted")
                           : content;
        // An MX without a priority fails. Every other type carries a null priority.
        int? priority = type == RegistrarDnsRecordType.MX
                          ? wire.Priority ?? throw CloudflareUnavailableException.Unexpected(operation, "a mail exchanger has no priority")
                          : null;
        int period = ttl == CloudflareLimits.AutomaticTtl ? 0 : ttl; // Cloudflare writes an automatic time to live as 1, the panel as 0.
        return new RegistrarDnsRecord(id, type, name, value, period, priority)
        {
            Proxied = wire.Proxied,
            Comment = wire.Comment
        };
    }

    private static string? CaaText(string operation, CloudflareCaaDataWire? data)
    {
        // The tag is lowercased and the triple goes through text and TryParse. The content read
        // back is then in the same text form ToBody parses. Missing flags, tag or value, or a
        // rejected triple, leaves caa null and throws below.
        CloudflareCaa? caa = data is not { Flags: { } flags, Tag: { } tag, Value: { } value }
            ? null
            : CloudflareCaa.TryParse(new CloudflareCaa(flags, tag.ToLowerInvariant(), value).ToText());
        return caa?.ToText()
               ?? throw CloudflareUnavailableException.Unexpected(operation, "a CAA record lacks its flags, tag or value");
    }

    /// <summary>The content sent in the body: a text is quoted by <see cref="CloudflareTxt.Quoted"/>, the rest is trimmed.</summary>
    private static string? ContentOf(RegistrarDnsRecord record) =>
        record.Type == RegistrarDnsRecordType.TXT ? CloudflareTxt.Quoted(record.Value) : record.Value.Trim();

    /// <summary>
    ///     Cloudflare's words for the supported record types: <c>A</c>, <c>AAAA</c>, <c>CNAME</c>, <c>MX</c>, <c>TXT</c>,
    ///     <c>NS</c> and <c>CAA</c>.
    /// </summary>
    private static readonly Dictionary<string, RegistrarDnsRecordType> Types =
        new(StringComparer.Ordinal)
        {
            ["A"] = RegistrarDnsRecordType.A, ["AAAA"] = RegistrarDnsRecordType.AAAA, ["CNAME"] = RegistrarDnsRecordType.CNAME,
            ["MX"] = RegistrarDnsRecordType.MX, ["TXT"] = RegistrarDnsRecordType.TXT, ["NS"] = RegistrarDnsRecordType.NS,
            ["CAA"] = RegistrarDnsRecordType.CAA
        };
    /// <summary>
    ///     Cloudflare's word for a record type. Any other type is rejected.
    /// </summary>
    public static string WordOf(RegistrarDnsRecordType type) =>
        Types.FirstOrDefault(pair => pair.Value == type).Key ??
        throw new ArgumentOutOfRangeException(nameof(type), type, "Not a supported record type.");
}
