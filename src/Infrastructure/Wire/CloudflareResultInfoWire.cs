/*
 * Paging data from a list response: current page, total page count and an optional cursor.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareResultInfoWire(
    [property: JsonPropertyName("page")] int? Page,
    [property: JsonPropertyName("total_pages")] int? TotalPages,
    [property: JsonPropertyName("cursor")] string? Cursor = null);
