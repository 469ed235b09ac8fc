/*
 * Declares every request the Cloudflare registrar makes; each takes the CloudflareConnection it
 * runs on and answers with a CloudflareReply that carries a CloudflareRefusal on failure. Callers
 * check Refusal first and read Value only when it is null, as the settings and suggestions
 * operations do. The registration, transfer and auto-renew calls each return a CloudflareWorkflow
 * whose state the caller must still inspect: the settings operations treat any state but Succeeded
 * after an auto-renew change as unavailable. DNSSEC and record calls address a CloudflareZone
 * rather than a domain name, so GetZoneAsync supplies what they need.
 */
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;

/// <summary>
/// The set of requests the Cloudflare registrar makes to the Cloudflare API. A failure is
/// the reply's refusal; a reply that cannot be used is raised as a CloudflareUnavailableException.
/// </summary>
internal interface ICloudflareApi
{
    Task<CloudflareReply<CloudflareDomainInfo>> GetRegistrationAsync(
        CloudflareConnection connection, CloudflareDomainName domain, CancellationToken ct);

    Task<CloudflareReply<CloudflareAvailability>> CheckAvailabilityAsync(
        CloudflareConnection connection, CloudflareDomainName domain, CancellationToken ct);

    Task<CloudflareReply<CloudflareTransferCheck>> CheckTransferAsync(
        CloudflareConnection connection, CloudflareDomainName domain, string authCode, CancellationToken ct);

    Task<CloudflareReply<CloudflareExtension>> GetExtensionAsync(
        CloudflareConnection connection, CloudflareDomainName domain, CancellationToken ct);

    /// <summary>
    /// In the settings operations, a NotFound refusal here counts as no earlier workflow of this
    /// kind, while a workflow that IsUnderWay stops the auto-renew change before a second update is
    /// issued.
    /// </summary>
    Task<CloudflareReply<CloudflareWorkflow>> GetWorkflowAsync(
        CloudflareConnection connection, CloudflareDomainName domain, CloudflareWorkflowKind kind,
        CancellationToken ct);

    /// <summary>
    /// Starts a registration. Success is the workflow it started.
    /// </summary>
    Task<CloudflareReply<CloudflareWorkflow>> RegisterAsync(
        CloudflareConnection connection, CloudflareRegistration registration, CancellationToken ct);

    Task<CloudflareReply<CloudflareWorkflow>> TransferInAsync(
        CloudflareConnection connection, CloudflareTransfer transfer, CancellationToken ct);

    /// <summary>
    /// Updates the auto-renew flag of the domain.
    /// </summary>
    Task<CloudflareReply<CloudflareWorkflow>> SetAutoRenewAsync(
        CloudflareConnection connection, CloudflareDomainName domain, bool enabled, CancellationToken ct);

    /// <summary>Checks that the account can be reached with its key.</summary>
    Task<CloudflareReply> ProbeAsync(CloudflareConnection connection, CancellationToken ct);

    Task<CloudflareReply<CloudflareRegistrationPage>> ListRegistrationsAsync(
        CloudflareConnection connection, string? cursor, int pageSize, CancellationToken ct);

    /// <summary>
    /// The suggestions caller passes a trimmed, non-empty term no longer than
    /// CloudflareLimits.MaxNameLength, and it filters the names by extension and takes at most
    /// limit of them itself rather than relying on the reply to do so.
    /// </summary>
    Task<CloudflareReply<IReadOnlyList<CloudflareDomainName>>> SearchAsync(
        CloudflareConnection connection, string term, int limit, CancellationToken ct);

    Task<CloudflareReply<CloudflareZone>> GetZoneAsync(
        CloudflareConnection connection, CloudflareDomainName domain, CancellationToken ct);

    /// <summary>
    /// Takes a CloudflareZone, not a domain name, so the zone is looked up through GetZoneAsync
    /// first.
    /// </summary>
    Task<CloudflareReply<CloudflareDnssec>> GetDnssecAsync(
        CloudflareConnection connection, CloudflareZone zone, CancellationToken ct);

    Task<CloudflareReply<CloudflareDnssec>> DisableDnssecAsync(
        CloudflareConnection connection, CloudflareZone zone, CancellationToken ct);

    Task<CloudflareReply<IReadOnlyList<RegistrarDnsRecord>>> GetRecordsAsync(
        CloudflareConnection connection, CloudflareZone zone, RegistrarDnsRecord? like, CancellationToken ct);

    Task<CloudflareReply> AddRecordAsync(
        CloudflareConnection connection, CloudflareZone zone, RegistrarDnsRecord record, CancellationToken ct);

    Task<CloudflareReply> UpdateRecordAsync(
        CloudflareConnection connection, CloudflareZone zone, string recordId, RegistrarDnsRecord record,
        CancellationToken ct);

    Task<CloudflareReply> DeleteRecordAsync(
        CloudflareConnection connection, CloudflareZone zone, string recordId, CancellationToken ct);
}
