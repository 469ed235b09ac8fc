/*
 * Sends registrar, zone and DNS record requests to the Cloudflare API through a shared
 * CloudflareHttp sender and turns each HTTP reply into a CloudflareReply. Each public method
 * builds a CloudflareCall holding an operation name, HTTP method, path, optional JSON body and two
 * flags, then hands it to one of three private paths. QueryAsync serves reads that map a body to a
 * value, WorkflowAsync serves mutations that answer with a workflow, and RecordChangeAsync serves
 * DNS record edits. Each path first turns an unsuccessful reply into a refusal via RefusalOf, then
 * checks the success status against the statuses listed for the call, then parses the body.
 * Unexpected statuses or bodies throw CloudflareUnavailableException instead of returning, and
 * ProbeAsync and GetRecordsAsync drive the sender directly in the same order.
 */
using System.Net;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure;

/// <inheritdoc cref="ICloudflareApi"/>
internal sealed class CloudflareApiClient : ICloudflareApi
{
    /// <summary>
    /// Status list for reads, the probe, record pages and record changes, so any other success
    /// status, such as 201 or 204, makes RequireDocumented throw.
    /// </summary>
    private static readonly HttpStatusCode[] OnlyOk = { HttpStatusCode.OK };

    /// <summary>
    /// Every request in this class goes through this sender's SendAsync, together with the caller's
    /// connection.
    /// </summary>
    private readonly CloudflareHttp _http;

    /// <summary>
    /// Written to only in RefusalOf, for refusals other than NotFound.
    /// </summary>
    private readonly ILogger _logger;

    public CloudflareApiClient(CloudflareHttp http, ILogger logger)
    {
        _http = http;
        _logger = logger;
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareDomainInfo>> GetRegistrationAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CancellationToken ct)
    {
        // NotFoundIsAbsence is true here and is passed to CloudflareFailures.Classify in RefusalOf
        // when the reply is not a success.
        var call = new CloudflareCall(
            CloudflareOperations.GetRegistration,
            HttpMethod.Get,
            CloudflarePaths.Registration(connection, domain),
            Content: null,
            NotFoundIsAbsence: true,
            FollowsRedirect: false);

        // The reader gets the envelope's unwrapped result, and if it returns null, QueryAsync
        // reports a NotFound refusal instead of an answer.
        return QueryAsync(connection, call, body =>
            CloudflareDomainReader.Read(
                call.Operation, domain, CloudflareEnvelopes.ResultOf<CloudflareRegistrationWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareAvailability>> CheckAvailabilityAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CancellationToken ct)
    {
        // The check request carries a list of names, here with one element for the single domain
        // asked about, and the reader also gets the domain.
        var request = new CloudflareDomainCheckRequestWire(new[] { domain.Name });
        var call = new CloudflareCall(
            CloudflareOperations.CheckAvailability,
            HttpMethod.Post,
            CloudflarePaths.Check(connection),
            CloudflareJson.Write(request),
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body =>
            CloudflareAvailabilityReader.Read(
                call.Operation, domain, CloudflareEnvelopes.ResultOf<CloudflareDomainCheckWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareTransferCheck>> CheckTransferAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        string authCode,
        CancellationToken ct)
    {
        // The auth code goes through CloudflareBodyMapper.EncodedCode before it is placed in the
        // request, so it is not sent as given.
        var wire = new CloudflareTransferCheckRequestWire(new[]
        {
            new CloudflareTransferCheckDomainWire(domain.Name, CloudflareBodyMapper.EncodedCode(authCode)),
        });
        var call = new CloudflareCall(
            CloudflareOperations.CheckTransfer,
            HttpMethod.Post,
            CloudflarePaths.TransferEligibility(connection),
            CloudflareJson.Write(wire),
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body =>
            CloudflareTransferCheckReader.Read(call.Operation, domain,
                CloudflareEnvelopes.ResultOf<CloudflareTransferCheckWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareExtension>> GetExtensionAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CancellationToken ct)
    {
        var call = new CloudflareCall(
            CloudflareOperations.GetExtension,
            HttpMethod.Get,
            CloudflarePaths.Extension(connection, domain),
            Content: null,
            NotFoundIsAbsence: true,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body =>
            CloudflareExtensionReader.Read(call.Operation, CloudflareEnvelopes.ResultOf<CloudflareExtensionWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareWorkflow>> GetWorkflowAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CloudflareWorkflowKind kind,
        CancellationToken ct)
    {
        // The operation name is derived from the workflow kind, so refusals, warnings and
        // exceptions name the specific status lookup.
        var call = new CloudflareCall(
            CloudflareOperations.StatusOf(kind),
            HttpMethod.Get,
            CloudflarePaths.WorkflowStatus(connection, domain, kind),
            Content: null,
            NotFoundIsAbsence: true,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body =>
            CloudflareWorkflowReader.Read(call.Operation, CloudflareEnvelopes.ResultOf<CloudflareWorkflowWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareWorkflow>> RegisterAsync(
        CloudflareConnection connection,
        CloudflareRegistration registration,
        CancellationToken ct)
    {
        // The three mutations (register, transfer in, auto-renew) are the only calls that set
        // FollowsRedirect to true.
        var call = new CloudflareCall(
            CloudflareOperations.Register,
            HttpMethod.Post,
            CloudflarePaths.RegistrationList(connection),
            CloudflareJson.Write(CloudflareBodyMapper.Registration(registration)),
            NotFoundIsAbsence: false,
            FollowsRedirect: true);

        // Registration treats both 201 and 202 as documented, and any other success status throws
        // in RequireDocumented.
        return WorkflowAsync(connection, call, new[] { HttpStatusCode.Created, HttpStatusCode.Accepted }, ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareWorkflow>> TransferInAsync(
        CloudflareConnection connection,
        CloudflareTransfer transfer,
        CancellationToken ct)
    {
        var call = new CloudflareCall(
            CloudflareOperations.TransferIn,
            HttpMethod.Post,
            CloudflarePaths.Transfer(connection, transfer.Domain),
            CloudflareJson.Write(CloudflareBodyMapper.Transfer(transfer)),
            NotFoundIsAbsence: false,
            FollowsRedirect: true);

        // A transfer accepts only 202, so a 200 or 201 reply throws even though the sender marked
        // it a success.
        return WorkflowAsync(connection, call, new[] { HttpStatusCode.Accepted }, ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareWorkflow>> SetAutoRenewAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        bool enabled,
        CancellationToken ct)
    {
        var call = new CloudflareCall(
            CloudflareOperations.SetAutoRenew,
            HttpMethod.Patch,
            CloudflarePaths.Registration(connection, domain),
            CloudflareJson.Write(new CloudflareAutoRenewWire(enabled)),
            NotFoundIsAbsence: false,
            FollowsRedirect: true);

        // Changing auto-renew accepts 200 or 202 and, like the other mutations, must answer with a
        // workflow body.
        return WorkflowAsync(connection, call, new[] { HttpStatusCode.OK, HttpStatusCode.Accepted }, ct);
    }

    /// <inheritdoc/>
    public async Task<CloudflareReply> ProbeAsync(CloudflareConnection connection, CancellationToken ct)
    {
        // The probe asks the registration list for a single page of ProbePageSize entries, with no
        // cursor.
        var path = CloudflarePaths.WithQuery(
            CloudflarePaths.RegistrationList(connection),
            (CloudflareQueryKeys.PerPage, CloudflarePaths.Number(CloudflareLimits.ProbePageSize)));

        var call = new CloudflareCall(
            CloudflareOperations.ListRegistrations,
            HttpMethod.Get,
            path,
            Content: null,
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        // The probe bypasses QueryAsync because it has no value to return, only success or
        // refusal.
        var reply = await _http.SendAsync(connection, call, ct);
        if (!reply.IsSuccess)
        {
            return CloudflareReply.Refused(RefusalOf(call, reply));
        }

        RequireDocumented(call, reply, OnlyOk);
        // The parsed page is discarded, so this call is made only so that a body that does not
        // parse as a registration page throws.
        CloudflareEnvelopes.PageOf<CloudflareRegistrationWire>(call.Operation, reply.Body);

        // Accepted means only that the listing call succeeded with 200 and a readable page.
        return CloudflareReply.Accepted;
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareRegistrationPage>> ListRegistrationsAsync(
        CloudflareConnection connection,
        string? cursor,
        int pageSize,
        CancellationToken ct)
    {
        // The page size is always sent, and the cursor only when the caller gave one, so a null
        // cursor asks for the first page.
        var query = new List<(string, string)> { (CloudflareQueryKeys.PerPage, CloudflarePaths.Number(pageSize)) };
        if (cursor is not null)
        {
            query.Add((CloudflareQueryKeys.Cursor, cursor));
        }

        var call = new CloudflareCall(
            CloudflareOperations.ListRegistrations,
            HttpMethod.Get,
            CloudflarePaths.WithQuery(CloudflarePaths.RegistrationList(connection), query.ToArray()),
            Content: null,
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body =>
            CloudflareRegistrationPageReader.Read(
                call.Operation, CloudflareEnvelopes.PageOf<CloudflareRegistrationWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<IReadOnlyList<CloudflareDomainName>>> SearchAsync(
        CloudflareConnection connection,
        string term,
        int limit,
        CancellationToken ct)
    {
        // Term and limit travel as query values on the search path, and the answer is read as a
        // domain check result.
        var path = CloudflarePaths.WithQuery(
            CloudflarePaths.Search(connection),
            (CloudflareQueryKeys.Term, term),
            (CloudflareQueryKeys.Limit, CloudflarePaths.Number(limit)));

        var call = new CloudflareCall(
            CloudflareOperations.SearchDomains,
            HttpMethod.Get,
            path,
            Content: null,
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body =>
            CloudflareSuggestionReader.Read(
                call.Operation, CloudflareEnvelopes.ResultOf<CloudflareDomainCheckWire>(call.Operation, body)), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareDnssec>> GetDnssecAsync(
        CloudflareConnection connection,
        CloudflareZone zone,
        CancellationToken ct)
    {
        // The zone DNSSEC path takes only the zone, and the connection is used just for sending.
        var call = new CloudflareCall(
            CloudflareOperations.GetDnssec,
            HttpMethod.Get,
            CloudflarePaths.ZoneDnssec(zone),
            Content: null,
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        // The setting is a singleton, so a missing one is a refusal, not an absence.
        return QueryAsync(connection, call, body => ReadDnssec(call.Operation, body), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareDnssec>> DisableDnssecAsync(
        CloudflareConnection connection,
        CloudflareZone zone,
        CancellationToken ct)
    {
        // Disabling sends the wire word for the Disabled status, and the reply goes through the
        // same ReadDnssec as the GET, so the caller gets the resulting setting.
        var wire = new CloudflareDnssecChangeWire(CloudflareWords.WordOf(CloudflareDnssecStatus.Disabled));
        var call = new CloudflareCall(
            CloudflareOperations.DisableDnssec,
            HttpMethod.Patch,
            CloudflarePaths.ZoneDnssec(zone),
            CloudflareJson.Write(wire),
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body => ReadDnssec(call.Operation, body), ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply<CloudflareZone>> GetZoneAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CancellationToken ct)
    {
        // The zone is found by listing zones filtered by domain name and the connection's account
        // id, and ReadZone picks it out of the returned page.
        var path = CloudflarePaths.WithQuery(
            CloudflarePaths.ZoneList(),
            (CloudflareQueryKeys.Name, domain.Name),
            (CloudflareQueryKeys.AccountId, connection.AccountId));

        var call = new CloudflareCall(
            CloudflareOperations.GetZone,
            HttpMethod.Get,
            path,
            Content: null,
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        return QueryAsync(connection, call, body => ReadZone(call.Operation, domain, body), ct);
    }

    /// <inheritdoc/>
    public async Task<CloudflareReply<IReadOnlyList<RegistrarDnsRecord>>> GetRecordsAsync(
        CloudflareConnection connection,
        CloudflareZone zone,
        RegistrarDnsRecord? like,
        CancellationToken ct)
    {
        // Records from every page are gathered here and returned together only after the last
        // page.
        var records = new List<RegistrarDnsRecord>();
        // Pages are numbered from 1, with at most MaxRecordPages requests. Say TotalPages is 3:
        // pages 1, 2 and 3 are fetched and the method returns after page 3. If MaxRecordPages were
        // 2, the loop would end and the TooLarge exception below would be thrown.
        for (var number = 1; number <= CloudflareLimits.MaxRecordPages; number++)
        {
            var call = new CloudflareCall(
                CloudflareOperations.GetRecords,
                HttpMethod.Get,
                CloudflarePaths.WithQuery(CloudflarePaths.Records(zone), RecordQuery(zone, like, number)),
                Content: null,
                NotFoundIsAbsence: false,
                FollowsRedirect: false);

            var reply = await _http.SendAsync(connection, call, ct);
            // A refusal on any page returns at once and drops the records gathered from earlier
            // pages.
            if (!reply.IsSuccess)
            {
                return CloudflareReply<IReadOnlyList<RegistrarDnsRecord>>.Refused(RefusalOf(call, reply));
            }

            RequireDocumented(call, reply, OnlyOk);
            var page = CloudflareEnvelopes.PageOf<CloudflareRecordWire>(call.Operation, reply.Body);
            // ReadRecords is lazy, so its null checks and mapping run here, when AddRange
            // enumerates it.
            records.AddRange(ReadRecords(call.Operation, zone, page));

            // A page without a total-page count throws instead of guessing whether more pages
            // exist.
            var totalPages = page.ResultInfo?.TotalPages;
            if (totalPages is null)
            {
                throw CloudflareUnavailableException.Unexpected(
                    call.Operation, "the page does not say how many pages there are");
            }

            // The comparison is >=, so a reported total of 0, such as an empty zone, still returns
            // after the first page.
            if (number >= totalPages.Value)
            {
                return CloudflareReply<IReadOnlyList<RegistrarDnsRecord>>.Answered(records);
            }
        }

        // Reached only when every allowed page was read and the last one still reported more
        // pages.
        throw new CloudflareUnavailableException(
            CloudflareOperations.GetRecords,
            CloudflareFailureKind.TooLarge,
            detail: "the zone has more pages of records than the plugin reads");
    }

    /// <inheritdoc/>
    public Task<CloudflareReply> AddRecordAsync(
        CloudflareConnection connection,
        CloudflareZone zone,
        RegistrarDnsRecord record,
        CancellationToken ct)
    {
        var call = new CloudflareCall(
            CloudflareOperations.AddRecord,
            HttpMethod.Post,
            CloudflarePaths.Records(zone),
            CloudflareJson.Write(CloudflareRecordMapper.ToBody(zone, record)),
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        // Passing a null record id skips the id match in RecordChangeAsync, since a new record's
        // id is not known beforehand.
        return RecordChangeAsync(connection, call, recordId: null, ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply> UpdateRecordAsync(
        CloudflareConnection connection,
        CloudflareZone zone,
        string recordId,
        RegistrarDnsRecord record,
        CancellationToken ct)
    {
        var call = new CloudflareCall(
            CloudflareOperations.UpdateRecord,
            HttpMethod.Patch,
            CloudflarePaths.Record(zone, recordId),
            CloudflareJson.Write(CloudflareRecordMapper.ToBody(zone, record)),
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        // The updated record in the reply must carry the same id that was patched.
        return RecordChangeAsync(connection, call, recordId, ct);
    }

    /// <inheritdoc/>
    public Task<CloudflareReply> DeleteRecordAsync(
        CloudflareConnection connection,
        CloudflareZone zone,
        string recordId,
        CancellationToken ct)
    {
        var call = new CloudflareCall(
            CloudflareOperations.DeleteRecord,
            HttpMethod.Delete,
            CloudflarePaths.Record(zone, recordId),
            Content: null,
            NotFoundIsAbsence: false,
            FollowsRedirect: false);

        // A delete's reply must also hold a record wire whose id equals the deleted one, or the
        // call throws.
        return RecordChangeAsync(connection, call, recordId, ct);
    }

    /// <summary>
    /// Builds the record-list query: type and fully qualified name filters only when a pattern
    /// record is given, then page and per-page values, which are always present. The host is
    /// qualified against the zone's domain name.
    /// </summary>
    private static (string Name, string Value)[] RecordQuery(
        CloudflareZone zone,
        RegistrarDnsRecord? like,
        int number)
    {
        var query = new List<(string Name, string Value)>();
        if (like is not null)
        {
            query.Add((CloudflareQueryKeys.Type, CloudflareRecordMapper.WordOf(like.Type)));
            query.Add((CloudflareQueryKeys.Name, CloudflareHostName.Qualify(like.Host, zone.Name.Name)));
        }

        query.Add((CloudflareQueryKeys.Page, CloudflarePaths.Number(number)));
        query.Add((CloudflareQueryKeys.PerPage, CloudflarePaths.Number(CloudflareLimits.RecordsPerPage)));

        return query.ToArray();
    }

    /// <summary>
    /// A missing Result or a null element throws. Elements for which
    /// CloudflareRecordMapper.FromWire returns null are dropped by OfType, which excludes nulls, so
    /// those records are left out of the list without an error.
    /// </summary>
    private static IEnumerable<RegistrarDnsRecord> ReadRecords(
        string operation,
        CloudflareZone zone,
        CloudflarePageWire<CloudflareRecordWire> page)
    {
        var result = page.Result
                     ?? throw CloudflareUnavailableException.Unexpected(operation, "the answer holds no result");

        return result
            .Select(element => element
                               ?? throw CloudflareUnavailableException.Unexpected(
                                   operation, "the answer has an empty element"))
            .Select(element => CloudflareRecordMapper.FromWire(operation, zone, element))
            .OfType<RegistrarDnsRecord>();
    }

    /// <summary>
    /// Reads the zone-list page and lets CloudflareZoneReader choose the zone for the domain, and a
    /// null from the reader becomes NotFound in QueryAsync.
    /// </summary>
    private static CloudflareZone ReadZone(string operation, CloudflareDomainName domain, string body)
    {
        var page = CloudflareEnvelopes.PageOf<CloudflareZoneWire>(operation, body);

        return CloudflareZoneReader.Read(operation, domain, page);
    }

    /// <summary>
    /// Shared by the DNSSEC get and disable calls, so both answer in the same shape.
    /// </summary>
    private static CloudflareDnssec ReadDnssec(string operation, string body)
    {
        var wire = CloudflareEnvelopes.ResultOf<CloudflareDnssecWire>(operation, body);

        return CloudflareDnssecReader.Read(operation, wire);
    }

    /// <summary>
    /// Called only after IsSuccess is true, so it separates the success statuses listed for a call
    /// from other success statuses. The exception carries the status as an integer.
    /// </summary>
    private static void RequireDocumented(CloudflareCall call, CloudflareHttpReply reply, HttpStatusCode[] documented)
    {
        if (!documented.Contains(reply.Status))
        {
            throw CloudflareUnavailableException.Unexpected(
                call.Operation, "the status is not one the API documents for the call", (int)reply.Status);
        }
    }

    /// <summary>
    /// Send, refuse on failure, require 200, then map the body. Because T is a reference type, a
    /// null from read means absence. A reader returning null for a 200 body yields
    /// Refused(NotFound), and any value yields Answered.
    /// </summary>
    private async Task<CloudflareReply<T>> QueryAsync<T>(
        CloudflareConnection connection,
        CloudflareCall call,
        Func<string, T> read,
        CancellationToken ct)
        where T : class
    {
        var reply = await _http.SendAsync(connection, call, ct);
        if (!reply.IsSuccess)
        {
            return CloudflareReply<T>.Refused(RefusalOf(call, reply));
        }

        RequireDocumented(call, reply, OnlyOk);
        var value = read(reply.Body);

        return value is null
            ? CloudflareReply<T>.Refused(CloudflareRefusal.NotFound)
            : CloudflareReply<T>.Answered(value);
    }

    /// <summary>
    /// Unlike QueryAsync, each caller supplies its own documented statuses, and the body must parse
    /// as a workflow, so a success never turns into NotFound here.
    /// </summary>
    private async Task<CloudflareReply<CloudflareWorkflow>> WorkflowAsync(
        CloudflareConnection connection,
        CloudflareCall call,
        HttpStatusCode[] documented,
        CancellationToken ct)
    {
        var reply = await _http.SendAsync(connection, call, ct);
        if (!reply.IsSuccess)
        {
            return CloudflareReply<CloudflareWorkflow>.Refused(RefusalOf(call, reply));
        }

        RequireDocumented(call, reply, documented);
        var wire = CloudflareEnvelopes.ResultOf<CloudflareWorkflowWire>(call.Operation, reply.Body);

        return CloudflareReply<CloudflareWorkflow>.Answered(CloudflareWorkflowReader.Read(call.Operation, wire));
    }

    /// <summary>
    /// Record edits return a bare Accepted with no value, after checking that the 200 body parses
    /// as a record.
    /// </summary>
    private async Task<CloudflareReply> RecordChangeAsync(
        CloudflareConnection connection,
        CloudflareCall call,
        string? recordId,
        CancellationToken ct)
    {
        var reply = await _http.SendAsync(connection, call, ct);
        if (!reply.IsSuccess)
        {
            return CloudflareReply.Refused(RefusalOf(call, reply));
        }

        RequireDocumented(call, reply, OnlyOk);
        var wire = CloudflareEnvelopes.ResultOf<CloudflareRecordWire>(call.Operation, reply.Body);
        // Ids are compared ordinally, so a difference only in letter case also counts as a
        // different record.
        if (recordId is not null && !string.Equals(wire.Id, recordId, StringComparison.Ordinal))
        {
            throw CloudflareUnavailableException.Unexpected(call.Operation, "the answer is about another record");
        }

        return CloudflareReply.Accepted;
    }

    /// <summary>
    /// Turns an unsuccessful reply into a refusal. The body is parsed with TryRead, so an error
    /// body that is not JSON still reaches Classify, along with the status and the call's
    /// NotFoundIsAbsence flag.
    /// </summary>
    private CloudflareRefusal RefusalOf(CloudflareCall call, CloudflareHttpReply reply)
    {
        var error = CloudflareJson.TryRead<CloudflareEnvelopeWire>(reply.Body);

        var classified = CloudflareFailures.Classify(reply.Status, error, call.NotFoundIsAbsence);
        // A failure that Classify cannot place throws instead of becoming a refusal.
        if (classified is null)
        {
            throw CloudflareUnavailableException.Unexpected(
                call.Operation, "the refusal is not one the plugin can act on", (int)reply.Status);
        }

        // NotFound refusals are returned without a warning, and every other refusal logs the
        // operation and status, not the body.
        if (classified != CloudflareRefusal.NotFound)
        {
            _logger.LogWarning(
                "Cloudflare refused {Operation} with HTTP {Status}.", call.Operation, (int)reply.Status);
        }

        return classified.Value;
    }
}
