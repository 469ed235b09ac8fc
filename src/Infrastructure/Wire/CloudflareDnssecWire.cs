using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for §5.3.15 <c>result.dnssec_records[]</c> entries. Every field
/// is nullable because Cloudflare may omit it.
/// </summary>
/// <remarks>
/// <para>
/// <see cref="Status"/> is the echoed <c>"status"</c> field
/// (<c>"requested"</c> / <c>"completed"</c>).
/// </para>
/// <para>
/// <see cref="Algorithm"/> / <see cref="DigestType"/> / <see cref="Digest"/> are
/// deserialized as <c>string?</c> rather than as integers; any numeric
/// interpretation is left to the caller.
/// </para>
/// </remarks>
internal sealed record CloudflareDnssecWire(
    [property: JsonPropertyName("status")]      string? Status,
    [property: JsonPropertyName("key_tag")]     int?    KeyTag,
    [property: JsonPropertyName("algorithm")]   string? Algorithm,
    [property: JsonPropertyName("digest_type")] string? DigestType,
    [property: JsonPropertyName("digest")]      string? Digest);
