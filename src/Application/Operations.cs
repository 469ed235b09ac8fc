/*
 * Adapts host panel registrar requests to Cloudflare calls: listing registrations, reading and
 * changing DNS records, and reading or turning off DNSSEC. Each per-domain operation first
 * resolves the zone through the loader and returns the loader's refusal as a failed result before
 * any further API call. Writes read the current records first, so a change that is already in
 * place reports AlreadyDone instead of calling the API again, which makes retries harmless. API
 * refusals are mapped through CloudflareOutcomes, and no class keeps state beyond its injected
 * dependencies.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using global::Hostpanel.Sdk.Plugins.Enums;
using global::Hostpanel.Sdk.Plugins.Results;
using global::Hostpanel.Sdk.Plugins.Registrar;

internal sealed class CloudflareDomainListOperations(ICloudflareApi api)
{
    public async Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(
        RegistrarDomainListContext context, CancellationToken ct)
    {
        // A connection that cannot be built from the context is reported as Denied without
        // contacting the API.
        var connection = CloudflareConnection.TryCreate(context.Connection);
        if (connection is null) return CloudflareOutcomes.Denied<RegistrarDomainPage>();
        var cursor = context.Cursor;
        // A null cursor asks for the first page; a cursor that is present but blank or longer than
        // MaxCursorLength is refused before any network call.
        if (cursor is not null && (string.IsNullOrWhiteSpace(cursor) || cursor.Length > CloudflareLimits.MaxCursorLength))
            return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Refused(
                RegistrarRefusalReason.InvalidCursor);
        // The page size is fixed by CloudflareLimits rather than chosen by the caller.
        var reply = await api.ListRegistrationsAsync(connection, cursor, CloudflareLimits.ListPageSize, ct).ConfigureAwait(false);
        if (reply.Refusal is { } reason) return CloudflareOutcomes.Refused<RegistrarDomainPage>(reason);
        // Both name fields of each listed domain take info.Name.Name, and NextCursor is passed
        // through unchanged, so the caller pages by sending it back as the next cursor.
        return ValueResult<RegistrarDomainPage, RegistrarRefusalReason>.Done(new RegistrarDomainPage(
            reply.Value.Registrations.Select(info => new RegistrarListedDomain(
                new RegistrarDomain(info.Name.Name, info.Name.Name), info.ExpiresAt)).ToList(),
            reply.Value.NextCursor));
    }
}

internal sealed class CloudflareDnsOperations(ICloudflareApi api, CloudflareDomainLoader loader)
{
    public async Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        var zone = await loader.LoadZoneAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (zone.Refusal is { } denied) return CloudflareOutcomes.ValueFailure<IReadOnlyList<RegistrarDnsRecord>>(denied);
        // Null is passed where the write paths pass a record, so no record narrows this query.
        var records = await api.GetRecordsAsync(zone.Connection, zone.Value, null, ct).ConfigureAwait(false);
        return records.Refusal is not { } reason
            ? ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>.Done(records.Value)
            : CloudflareOutcomes.ValueFailure<IReadOnlyList<RegistrarDnsRecord>>(reason);
    }

    public async Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(
        RegistrarDnsRecordContext context, CancellationToken ct)
    {
        // The record is validated before the zone is loaded, so a malformed record costs no API
        // call.
        if (!CloudflareDnsRecords.IsAcceptable(context.Record))
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.RequestRejected);
        var zone = await loader.LoadZoneAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (zone.Refusal is { } denied) return CloudflareOutcomes.ActionFailure(denied);
        // The query is narrowed by the new record, and Same decides whether it already exists, so
        // adding the same record twice returns AlreadyDone on the second call.
        var existing = await api.GetRecordsAsync(zone.Connection, zone.Value, context.Record, ct).ConfigureAwait(false);
        if (existing.Refusal is { } unavailable) return CloudflareOutcomes.ActionFailure(unavailable);
        if (existing.Value.Any(held => CloudflareDnsRecords.Same(held, context.Record)))
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        return Answer(await api.AddRecordAsync(zone.Connection, zone.Value, context.Record, ct).ConfigureAwait(false));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(
        RegistrarDnsRecordUpdateContext context, CancellationToken ct)
    {
        // The current record only has to be findable, while the replacement must be fully
        // acceptable, because it is the one that will be written.
        if (!CloudflareDnsRecords.IsFindable(context.Current)
            || !CloudflareDnsRecords.IsAcceptable(context.Updated))
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.RequestRejected);
        var zone = await loader.LoadZoneAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (zone.Refusal is { } denied) return CloudflareOutcomes.ActionFailure(denied);
        var current = await api.GetRecordsAsync(zone.Connection, zone.Value, context.Current, ct).ConfigureAwait(false);
        if (current.Refusal is { } unavailable) return CloudflareOutcomes.ActionFailure(unavailable);
        var found = current.Value.FirstOrDefault(record => CloudflareDnsRecords.Same(record, context.Current));
        // A missing current record may mean an earlier attempt already applied the update, so
        // HasUpdatedAsync decides between AlreadyDone and NotFound.
        if (found is null) return await HasUpdatedAsync(zone, context, current.Value, ct).ConfigureAwait(false);
        // A found record that already satisfies the update needs no write.
        if (CloudflareDnsRecords.Satisfies(found, context.Updated))
            return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        // The write is addressed by the stored record's Id, not by anything the caller supplied.
        return Answer(await api.UpdateRecordAsync(
            zone.Connection, zone.Value, IdOf(found), context.Updated, ct).ConfigureAwait(false));
    }

    public async Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(
        RegistrarDnsRecordRemovalContext context, CancellationToken ct)
    {
        if (!CloudflareDnsRecords.IsFindable(context.Record))
            return OperationResult<RegistrarRefusalReason>.Refused(RegistrarRefusalReason.RequestRejected);
        var zone = await loader.LoadZoneAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (zone.Refusal is { } denied) return CloudflareOutcomes.ActionFailure(denied);
        var current = await api.GetRecordsAsync(zone.Connection, zone.Value, context.Record, ct).ConfigureAwait(false);
        if (current.Refusal is { } unavailable) return CloudflareOutcomes.ActionFailure(unavailable);
        var found = current.Value.FirstOrDefault(record => CloudflareDnsRecords.Same(record, context.Record));
        // Deleting a record that is not there counts as done, so repeated deletes succeed.
        if (found is null) return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        return Answer(await api.DeleteRecordAsync(zone.Connection, zone.Value, IdOf(found), ct).ConfigureAwait(false));
    }

    /// <summary>
    /// When Current and Updated fall in the same set, the records already fetched for Current are
    /// reused; otherwise a second query is made for Updated. AlreadyDone is returned if any record
    /// in the chosen set satisfies Updated, and NotFound if none does.
    /// </summary>
    private async Task<OperationResult<RegistrarRefusalReason>> HasUpdatedAsync(
        CloudflareLoaded<CloudflareZone> zone, RegistrarDnsRecordUpdateContext context,
        IReadOnlyList<RegistrarDnsRecord> currentSet, CancellationToken ct)
    {
        var updatedSet = currentSet;
        if (!CloudflareDnsRecords.InSameSet(context.Current, context.Updated))
        {
            var renamed = await api.GetRecordsAsync(zone.Connection, zone.Value, context.Updated, ct).ConfigureAwait(false);
            if (renamed.Refusal is { } unavailable) return CloudflareOutcomes.ActionFailure(unavailable);
            updatedSet = renamed.Value;
        }
        return updatedSet.Any(record => CloudflareDnsRecords.Satisfies(record, context.Updated))
            ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
            : OperationResult<RegistrarRefusalReason>.NotFound();
    }

    /// <summary>
    /// A stored record without an Id cannot be updated or deleted, so this throws and attributes
    /// the problem to GetRecords, the call that returned the record.
    /// </summary>
    private static string IdOf(RegistrarDnsRecord record)
        => record.Id ?? throw CloudflareUnavailableException.Unexpected(CloudflareOperations.GetRecords, "a record has no identifier");

    /// <summary>
    /// Turns a bare API reply into Done or into the mapped failure for its refusal.
    /// </summary>
    private static OperationResult<RegistrarRefusalReason> Answer(CloudflareReply reply) => reply.Refusal is { } refusal
        ? CloudflareOutcomes.ActionFailure(refusal)
        : OperationResult<RegistrarRefusalReason>.Done();
}

internal sealed class CloudflareDnssecOperations(ICloudflareApi api, CloudflareDomainLoader loader)
{
    public async Task<ValueResult<IReadOnlyList<RegistrarDsRecord>, RegistrarRefusalReason>> GetDnssecAsync(
        RegistrarDomainContext context, CancellationToken ct)
    {
        var zone = await loader.LoadZoneAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (zone.Refusal is { } denied) return CloudflareOutcomes.ValueFailure<IReadOnlyList<RegistrarDsRecord>>(denied);
        var dnssec = await api.GetDnssecAsync(zone.Connection, zone.Value, ct).ConfigureAwait(false);
        return dnssec.Refusal is not { } reason
            ? ValueResult<IReadOnlyList<RegistrarDsRecord>, RegistrarRefusalReason>.Done(dnssec.Value.Records)
            : CloudflareOutcomes.ValueFailure<IReadOnlyList<RegistrarDsRecord>>(reason);
    }

    /// <summary>
    /// Only turning DNSSEC off is performed here; a request to publish records is merely checked
    /// against the current state.
    /// </summary>
    public async Task<OperationResult<RegistrarRefusalReason>> SetDnssecAsync(
        RegistrarDnssecContext context, CancellationToken ct)
    {
        var zone = await loader.LoadZoneAsync(context.Connection, context.Domain, ct).ConfigureAwait(false);
        if (zone.Refusal is { } denied) return CloudflareOutcomes.ActionFailure(denied);
        var dnssec = await api.GetDnssecAsync(zone.Connection, zone.Value, ct).ConfigureAwait(false);
        if (dnssec.Refusal is { } unavailable) return CloudflareOutcomes.ActionFailure(unavailable);
        // A non-empty record list succeeds only when the zone already publishes exactly what was
        // asked, and is NotSupported otherwise, because nothing here enables DNSSEC.
        if (context.Records.Count > 0)
            return dnssec.Value.Publishes(context.Records)
                ? OperationResult<RegistrarRefusalReason>.AlreadyDone()
                : OperationResult<RegistrarRefusalReason>.NotSupported();
        // An empty list means DNSSEC should be off; if it is already off, no disable call is made.
        if (dnssec.Value.IsOff) return OperationResult<RegistrarRefusalReason>.AlreadyDone();
        var disabled = await api.DisableDnssecAsync(zone.Connection, zone.Value, ct).ConfigureAwait(false);
        return disabled.Refusal is { } refusal
            ? CloudflareOutcomes.ActionFailure(refusal) : OperationResult<RegistrarRefusalReason>.Done();
    }
}
