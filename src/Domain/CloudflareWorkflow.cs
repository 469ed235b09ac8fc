namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>The state of an asynchronous workflow, and when it expires.</summary>
internal sealed record CloudflareWorkflow(CloudflareWorkflowState State, DateTimeOffset? ExpiresAt)
{
    /// <summary>Whether this run should not be started a second time.</summary>
    /// <remarks>
    /// A run that has ended may be started again; one that is under way or waiting on the customer
    /// must not be, since a second run would carry a second request identifier.
    /// </remarks>
    public bool IsUnderWay =>
        State is not (CloudflareWorkflowState.Succeeded or CloudflareWorkflowState.Failed);
}
