using System.Globalization;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Configuration;

/// <summary>
/// The relative address of one Cloudflare resource, or of its workflow status.
/// Registrar resources are under the configured account, i.e.
/// <c>accounts/{account_id}/...</c>, for domains and for the supported
/// extensions; the connection gives the account. DNS resources are under
/// <c>zones</c>.
/// </summary>
/// <remarks>
/// Query strings go through <see cref="WithQuery"/>. None of these addresses is
/// a full URL.
/// </remarks>
internal static class CloudflarePaths
{
    /// <summary>
    /// Each constant is one path segment and is joined with "/" without escaping, so none may hold
    /// "/", "?" or "%".
    /// </summary>
    private const string Accounts = "accounts";
    private const string Registrations = "registrations";
    private const string DomainCheck = "domain-check";
    private const string DomainSearch = "domain-search";
    private const string TransferCheck = "domain-transfer-check";
    private const string TransferIn = "transfer-in";
    private const string RegistrationStatus = "registration-status";
    private const string TransferStatus = "transfer-in-status";
    private const string UpdateStatus = "update-status";
    private const string Extensions = "extensions";
    private const string Zones = "zones";
    private const string DnsRecords = "dns_records";
    private const string Dnssec = "dnssec";

    /// <summary>Every registration of the configured account.</summary>
    public static string RegistrationList(CloudflareConnection connection) => $"{Product(connection)}/{Registrations}";

    /// <summary>One registration, mutated with <c>PUT</c> and read with <c>GET</c>.</summary>
    public static string Registration(CloudflareConnection connection, CloudflareDomainName domain) => $"{RegistrationList(connection)}/{domain.Name}";

    /// <summary>Where a transfer is sent.</summary>
    public static string Transfer(CloudflareConnection connection, CloudflareDomainName domain) => $"{Registration(connection, domain)}/{TransferIn}";

    /// <summary>The status of a workflow of that registration.</summary>
    public static string WorkflowStatus(CloudflareConnection connection, CloudflareDomainName domain, CloudflareWorkflowKind kind)
    {
        // An undefined kind, such as an integer cast to the enum, lands in the last arm and throws
        // rather than building a path to an unknown status.
        string status = kind switch
        {
            CloudflareWorkflowKind.Registration => RegistrationStatus,
            CloudflareWorkflowKind.Transfer => TransferStatus,
            CloudflareWorkflowKind.Update => UpdateStatus,
            _ => throw new ArgumentOutOfRangeException(nameof(kind), kind, "Not a kind of workflow."),
        };
        // The status hangs off the registration's own path, e.g. a transfer gives
        // accounts/{id}/{segment}/registrations/{name}/transfer-in-status.
        return $"{Registration(connection, domain)}/{status}";
    }

    /// <summary>The details of one supported extension.</summary>
    public static string Extension(CloudflareConnection connection, CloudflareDomainName domain) => $"{Product(connection)}/{Extensions}/{domain.Extension}";

    /// <summary>The availability lookup.</summary>
    public static string Check(CloudflareConnection connection) => $"{Product(connection)}/{DomainCheck}";

    /// <summary>The name search.</summary>
    public static string Search(CloudflareConnection connection) => $"{Product(connection)}/{DomainSearch}";

    /// <summary>The transfer eligibility of a set of names.</summary>
    public static string TransferEligibility(CloudflareConnection connection) => $"{Product(connection)}/{TransferCheck}";

    /// <summary>The account's DNS zones.</summary>
    public static string ZoneList() => Zones;

    /// <summary>The DNS records of one zone.</summary>
    public static string Records(CloudflareZone zone) => $"{Zones}/{zone.Id}/{DnsRecords}";

    /// <summary>The DNSSEC settings of one zone.</summary>
    public static string ZoneDnssec(CloudflareZone zone) => $"{Zones}/{zone.Id}/{Dnssec}";

    /// <summary>One DNS record of one zone, by its identifier.</summary>
    public static string Record(CloudflareZone zone, string recordId) => $"{Records(zone)}/{recordId}";

    /// <summary>
    /// The account identifier goes in unescaped. TryCreate only builds connections whose identifier
    /// is ASCII letters or digits. The environment picks the segment after it, so test and live
    /// calls differ only there.
    /// </summary>
    private static string Product(CloudflareConnection connection) => $"{Accounts}/{connection.AccountId}/{CloudflareEndpoints.SegmentOf(connection.Environment)}";

    /// <summary>
    /// The same path with its query string, each value escaped. With no
    /// parameters the path comes back as it is.
    /// </summary>
    public static string WithQuery(string path, params (string Name, string Value)[] parameters)
    {
        // Only values are escaped. Names go in as given, so each name must already be URL-safe.
        // ("q", "a b") gives "q=a%20b".
        string query = string.Join('&', parameters.Select(parameter =>
            $"{parameter.Name}={Uri.EscapeDataString(parameter.Value)}"));
        // No parameters join to an empty string, so no bare "?" is added. A single parameter with
        // an empty name and value still yields "path?=".
        return query.Length == 0 ? path : $"{path}?{query}";
    }

    /// <summary>
    /// An integral query value in the invariant culture.
    /// </summary>
    public static string Number(int number) => number.ToString(CultureInfo.InvariantCulture);
}
