/*
 * Maps a JSON schema object: each property name to its unparsed JsonElement, plus the list of
 * required property names.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareSchemaWire(
    [property: JsonPropertyName("properties")] IReadOnlyDictionary<string, JsonElement> Properties,
    [property: JsonPropertyName("required")] IReadOnlyList<string> Required);
