/*
 * Request body for a transfer check, serialized as a domains array with one entry per domain.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareTransferCheckRequestWire(
    [property: JsonPropertyName("domains")] IReadOnlyList<CloudflareTransferCheckDomainWire> Domains);
