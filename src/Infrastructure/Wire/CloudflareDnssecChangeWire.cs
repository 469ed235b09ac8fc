using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for §5.3.15 request body <c>params.dnssec_change</c>, per
/// §2.6 <see href="https://developers.cloudflare.com/registrar/api/dnssec/update/">
/// DNSSEC update</see>. Only <c>"remove_ds"</c> and <c>"update_ds"</c> are legal
/// <see cref="Status"/> values, matching Cloudflare's closed change enum.
/// </summary>
internal sealed record CloudflareDnssecChangeWire(
    [property: JsonPropertyName("status")] string Status);
