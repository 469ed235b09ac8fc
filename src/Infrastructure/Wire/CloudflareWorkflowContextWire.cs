/*
 * Wraps the registration object found under a workflow's context property.
 */
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

internal sealed record CloudflareWorkflowContextWire(
    [property: JsonPropertyName("registration")]
        CloudflareRegistrationWire Registration);
