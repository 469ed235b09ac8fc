/*
 * One transfer-check result; Transferable and Reasons are nullable, so a missing field reads as
 * null, distinct from false or an empty list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareTransferCheckedWire(
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("transferable")] bool? Transferable,
    [property: JsonPropertyName("reasons")] IReadOnlyList<CloudflareTransferReasonWire>? Reasons);
