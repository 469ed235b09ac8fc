/*
 * Registration details read back for a domain, mapped from snake-case JSON fields.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Every field is nullable, so a response that omits any of them still deserializes with that
/// property left null.
/// </summary>
internal sealed record CloudflareRegistrationWire(
    [property: JsonPropertyName("domain_name")] string? DomainName,
    [property: JsonPropertyName("status")] string? Status,
    [property: JsonPropertyName("expires_at")] DateTimeOffset? ExpiresAt,
    [property: JsonPropertyName("auto_renew")] bool? AutoRenew,
    [property: JsonPropertyName("privacy_mode")] string? PrivacyMode,
    [property: JsonPropertyName("locked")] bool? Locked);
