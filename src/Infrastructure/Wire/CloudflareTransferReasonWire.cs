/*
 * One reason entry, keeping only its code string from the JSON.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareTransferReasonWire(
    [property: JsonPropertyName("code")] string Code);
