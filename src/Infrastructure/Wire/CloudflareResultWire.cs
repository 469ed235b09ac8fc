/*
 * Response envelope around a typed result; T must be a reference type, so a missing result reads
 * as null.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareResultWire<T>(
    [property: JsonPropertyName("result")] T? Result,
    [property: JsonPropertyName("success")] bool? Success = null)
    where T : class;
