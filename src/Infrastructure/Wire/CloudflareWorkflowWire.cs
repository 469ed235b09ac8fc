/*
 * Workflow status read from JSON: a state string, plus Completed and Context, which stay null when
 * absent.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareWorkflowWire(
    [property: JsonPropertyName("state")]
        string State,
    [property: JsonPropertyName("completed")]
        bool? Completed,
    [property: JsonPropertyName("context")]
        CloudflareWorkflowContextWire? Context);
