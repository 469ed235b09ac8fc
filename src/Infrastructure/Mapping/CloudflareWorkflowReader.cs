using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Reads the progress of a workflow out of the wire shape of
///     <c>GET accounts/{account}/registrar/registrations/{domain}/registration-status</c>,
///     which the transfer-in and update statuses share.
///     The state is read from its word, and it must agree with the completed flag.
/// </summary>
internal static class CloudflareWorkflowReader
{
    /// <summary>Reads the progress out of the wire form.</summary>
    /// <exception cref="CloudflareUnavailableException">
    ///     With <see cref="CloudflareFailureKind.Unexpected"/> when the state is not documented, the completed flag is missing,
    ///     or the state and the completed flag disagree.
    /// </exception>
    public static CloudflareWorkflow Read(string operation, CloudflareWorkflowWire wire)
    {
        // A state word that is not mapped fails the read.
        CloudflareWorkflowState state = CloudflareWords.StateOf(wire.State) ??
                                        throw CloudflareUnavailableException.Unexpected(operation,
                                            "the workflow has a state that is not documented");
        // A missing completed flag is not taken to mean incomplete.
        bool completed = wire.Completed ??
                         throw CloudflareUnavailableException.Unexpected(operation,
                             "the workflow does not say whether it is complete");
        // Completed must be true exactly for Failed or Succeeded. Succeeded with completed false
        // fails, and so does a pending state with completed true.
        bool terminal = state is CloudflareWorkflowState.Failed or CloudflareWorkflowState.Succeeded;
        if (completed != terminal)
        {
            throw CloudflareUnavailableException.Unexpected(operation,
                "the workflow state and its completed flag disagree");
        }
        // The expiry is kept only on success, and an expiry served with any other state is
        // dropped. A success without an expiry reads as null and is not an error.
        DateTimeOffset? expiresAt = state == CloudflareWorkflowState.Succeeded
                                        ? wire.Context?.Registration?.ExpiresAt
                                        : null;
        return new CloudflareWorkflow(state, expiresAt);
    }
}
