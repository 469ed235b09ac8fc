using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for the §5.3.3 request body:
/// <c>{ "domains": ["name1.com", "name2.com"] }</c>. No optional fields.
/// </summary>
internal sealed record CloudflareDomainCheckRequestWire(
    [property: JsonPropertyName("domains")] IReadOnlyList<string> Domains);
