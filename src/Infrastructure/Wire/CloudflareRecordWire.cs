/*
 * JSON shape of a DNS record sent to or read from Cloudflare, each property bound to its
 * lower-case or snake-case field name.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Id, Ttl and Priority may be null, while Proxied, Comment and Data can be left out when
/// constructing and then stay null.
/// </summary>
internal sealed record CloudflareRecordWire(
    [property: JsonPropertyName("id")] string? Id,
    [property: JsonPropertyName("type")] string Type,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("content")] string Content,
    [property: JsonPropertyName("ttl")] int? Ttl,
    [property: JsonPropertyName("priority")] int? Priority,
    [property: JsonPropertyName("proxied")] bool? Proxied = null,
    [property: JsonPropertyName("comment")] string? Comment = null,
    [property: JsonPropertyName("data")] CloudflareCaaDataWire? Data = null);
