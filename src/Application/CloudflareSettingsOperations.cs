using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// The registrar settings of a Cloudflare domain. Only auto-renew is changed at Cloudflare; the
/// lock, privacy and outbound transfer are answered from the record it already holds.
/// </summary>
internal sealed class CloudflareSettingsOperations
{
    private readonly ICloudflareApi _api;
    private readonly CloudflareDomainLoader _loader;

    public CloudflareSettingsOperations(ICloudflareApi api, CloudflareDomainLoader loader)
    {
        _api = api;
        _loader = loader;
    }

    /// <summary>
    /// An unlocked domain is already free to leave; a locked one cannot be unlocked here, so the
    /// transfer is answered as not supported.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context, CancellationToken ct)
        => AnswerFlagAsync(context.Connection, context.Domain, info => !info.Locked, ct);

    /// <summary>
    /// Cloudflare has no update call that changes only the auto-renew flag, so the change is made
    /// through the one workflow that carries it: a full update. The workflow is listed first and
    /// refused if one is still under way, so a second change is never issued against the first.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(
        RegistrarFlagContext context, CancellationToken ct)
    {
        var loaded = await _loader.LoadRegistrationAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (loaded.Refusal is { } refusal)
            return CloudflareOutcomes.ActionFailure(refusal);
        // The stored flag already matches the request, so nothing is sent to Cloudflare and the
        // call counts as already done.
        if (loaded.Value.AutoRenew == context.Enabled)
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();

        var current = await _api.GetWorkflowAsync(
                loaded.Connection, loaded.Name, CloudflareWorkflowKind.Update, ct)
            .ConfigureAwait(false);
        // NotFound here only means no update workflow is recorded, so the change goes ahead. Any
        // other lookup refusal ends the call.
        if (current.Refusal is { } lookupRefusal && lookupRefusal != CloudflareRefusal.NotFound)
            return CloudflareOutcomes.ActionFailure(lookupRefusal);
        // This is checked only when the lookup succeeded. A running update is raised as
        // unavailable rather than returned as a refusal.
        if (current.Refusal is null && current.Value.IsUnderWay)
            throw CloudflareUnavailableException.Unexpected(
                CloudflareOperations.SetAutoRenew, "an earlier update has not finished");

        var started = await _api.SetAutoRenewAsync(
                loaded.Connection, loaded.Name, context.Enabled, ct)
            .ConfigureAwait(false);
        if (started.Refusal is { } failure)
            return CloudflareOutcomes.ActionFailure(failure);
        // The update started but has not reached Succeeded yet, so it is raised rather than
        // reported as done.
        if (started.Value.State != CloudflareWorkflowState.Succeeded)
            throw CloudflareUnavailableException.Unexpected(
                CloudflareOperations.SetAutoRenew, "the update has not succeeded");

        return OperationResult<RegistrarRefusalReason>.Done();
    }

    /// <summary>
    /// The lock cannot be changed here. A request for the state already held is already done, and
    /// any other request is not supported.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(
        RegistrarFlagContext context, CancellationToken ct)
        => AnswerFlagAsync(context.Connection, context.Domain, info => info.Locked == context.Enabled, ct);

    /// <summary>
    /// Same rule as the lock: privacy is only confirmed, never changed.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(
        RegistrarFlagContext context, CancellationToken ct)
        => AnswerFlagAsync(context.Connection, context.Domain, info => info.Privacy == context.Enabled, ct);

    /// <summary>
    /// A loader refusal comes first, so an unusable connection or domain is refused as such. The
    /// predicate then picks AlreadyDone or NotSupported, and nothing is ever changed at Cloudflare.
    /// </summary>
    private async Task<OperationResult<RegistrarRefusalReason>> AnswerFlagAsync(
        RegistrarConnection connection,
        RegistrarDomain domain,
        Func<CloudflareDomainInfo, bool> isAsWanted,
        CancellationToken ct)
    {
        var loaded = await _loader.LoadRegistrationAsync(connection, domain, ct).ConfigureAwait(false);
        if (loaded.Refusal is { } refusal)
            return CloudflareOutcomes.ActionFailure(refusal);

        return isAsWanted(loaded.Value)
            ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
            : OperationResult<RegistrarRefusalReason>.NotSupported();
    }
}
