using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for the <c>result</c> of a zone's DNSSEC setting. Every field
/// is nullable because Cloudflare may omit it.
/// </summary>
/// <remarks>
/// <para>
/// <see cref="Status"/> is the setting's <c>"status"</c> word
/// (<c>"active"</c>, <c>"pending"</c>, <c>"disabled"</c>, <c>"pending-disabled"</c> or <c>"error"</c>).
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
