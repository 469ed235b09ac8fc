using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for one entry in the domain check's <c>result.domains[]</c>, exposed by
/// <see cref="CloudflareDomainCheckWire.Domains"/>. This record carries the entry's fields,
/// including the optional per-entry <c>"pricing"</c> object.
/// </summary>
/// <remarks>
/// Nullable fields mirror the domain check: <see cref="Registrable"/> / <see cref="Tier"/> /
/// <see cref="Reason"/> are each null when the per-domain entry has a non-null
/// <c>error_message</c>, and <see cref="Pricing"/> is omitted from the per-entry JSON object
/// for reserved entries.
/// </remarks>
internal sealed record CloudflareCheckedDomainWire(
    [property: JsonPropertyName("name")]       string                Name,
    [property: JsonPropertyName("registrable")] bool?                Registrable,
    [property: JsonPropertyName("tier")]       string?               Tier,
    [property: JsonPropertyName("reason")]     string?               Reason,
    [property: JsonPropertyName("pricing")]    CloudflarePricingWire? Pricing = null);
