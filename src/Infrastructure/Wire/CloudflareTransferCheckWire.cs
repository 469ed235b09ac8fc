/*
 * Transfer-check response with results keyed by string; Domains stays null when the JSON has no
 * domains property.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareTransferCheckWire(
    [property: JsonPropertyName("domains")] IReadOnlyDictionary<string, CloudflareTransferCheckedWire>? Domains);
