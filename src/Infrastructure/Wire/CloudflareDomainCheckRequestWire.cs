using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal wire model for the domain check's request body:
/// <c>{ "domains": ["name1.com", "name2.com"] }</c>. No optional fields.
/// </summary>
internal sealed record CloudflareDomainCheckRequestWire(
    [property: JsonPropertyName("domains")] IReadOnlyList<string> Domains);
