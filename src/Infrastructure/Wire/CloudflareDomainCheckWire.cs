using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for the domain check's <c>result</c> object. The check is not paged —
/// the response is a flat <c>{"domains": [...]}</c> list. The per-entry fields are
/// documented on <see cref="CloudflareCheckedDomainWire"/>.
/// </summary>
internal sealed record CloudflareDomainCheckWire(
    [property: JsonPropertyName("domains")] IReadOnlyList<CloudflareCheckedDomainWire> Domains);
