using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>
/// Internal envelope wrapping Cloudflare responses:
/// <c>{"success": bool, "errors": [{ "code": N, "message": "..." }]}</c>.
/// <see cref="Success"/> is the pass/fail signal.
/// </summary>
/// <remarks>
/// <see cref="Success"/> and <see cref="Errors"/> are nullable because either key may be
/// missing from the response body.
/// </remarks>
internal sealed record CloudflareEnvelopeWire(
    [property: JsonPropertyName("success")] bool?                         Success,
    [property: JsonPropertyName("errors")]  IReadOnlyList<CloudflareErrorWire>? Errors);
