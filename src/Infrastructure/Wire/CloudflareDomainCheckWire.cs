using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for §5.3.3 <c>result</c> object. §5.3.3 specifies no pagination —
/// the response is a flat <c>{"domains": [...]}</c> list. The per-entry fields are
/// documented on <see cref="CloudflareCheckedDomainWire"/>.
/// </summary>
internal sealed record CloudflareDomainCheckWire(
    [property: JsonPropertyName("domains")] IReadOnlyList<CloudflareCheckedDomainWire> Domains);
