using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for the body that changes a zone's DNSSEC setting: the
/// <see cref="Status"/> word it is moved to, <c>"disabled"</c> when it is switched off.
/// </summary>
internal sealed record CloudflareDnssecChangeWire(
    [property: JsonPropertyName("status")] string Status);
