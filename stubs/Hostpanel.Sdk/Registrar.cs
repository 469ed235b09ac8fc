// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Registrar;

/// <summary>The registrar settings the panel holds for a plug-in.</summary>
public sealed record RegistrarConnection(string? AccountName, string? ApiKey, string? ApiUrl, string? Secret, bool TestMode);

/// <summary>A domain as the panel names it: its ASCII name and the form it is shown in.</summary>
public sealed record RegistrarDomain(string Name, string UnicodeName);

/// <summary>A phone number in parts; its EPP form is <c>+CC.NUMBER</c>.</summary>
public sealed record RegistrarPhoneNumber(string CountryCode, string Number)
{
    public string ToEpp() => $"+{CountryCode}.{Number}";
}

/// <summary>The registrant contact an order carries.</summary>
public sealed record RegistrarContact(
    string FirstName,
    string LastName,
    string? Organization,
    string Email,
    string Phone,
    string Address1,
    string? Address2,
    string City,
    string State,
    string PostalCode,
    string Country)
{
    /// <summary>The structured number, where the panel has one; it wins over <see cref="Phone"/>.</summary>
    public RegistrarPhoneNumber? PhoneNumber { get; init; }
}

/// <summary>One DNS record; an automatic TTL is 0.</summary>
public sealed record RegistrarDnsRecord(
    string? Id, RegistrarDnsRecordType Type, string Host, string Value, int Ttl, int? Priority = null)
{
    public bool? Proxied { get; init; }

    public string? Comment { get; init; }
}

public sealed record RegistrarDsRecord(int KeyTag, int Algorithm, int DigestType, string Digest);

public sealed record RegistrarPremiumPrice(string Currency, decimal Registration, decimal? Renewal = null);

public sealed record RegistrarAvailability(bool Available)
{
    public RegistrarAvailabilityReason? Reason { get; init; }

    public RegistrarPremiumPrice? PremiumPrice { get; init; }
}

public sealed record RegistrarOrder(string Domain, DateTimeOffset? ExpiresAt, bool Pending);

public sealed record RegistrarListedDomain(RegistrarDomain Domain, DateTimeOffset? ExpiresAt);

public sealed record RegistrarDomainPage(IReadOnlyList<RegistrarListedDomain> Domains, string? NextCursor);

public sealed record RegistrarSuggestion(string Name, RegistrarPremiumPrice? PremiumPrice);

public sealed record RegistrarEppCode;

public sealed record RegistrarTldPricing;

public sealed record RegistrarAvailabilityContext(RegistrarConnection Connection, string DomainName);

public sealed record RegistrarRegisterContext(
    RegistrarConnection Connection,
    string DomainName,
    int Years,
    RegistrarContact Contact,
    IReadOnlyDictionary<string, string> ExtendedAttributes,
    bool WhoisPrivacy,
    bool AutoRenew);

public sealed record RegistrarTransferContext(
    RegistrarConnection Connection,
    string DomainName,
    string? EppCode,
    RegistrarContact Contact,
    IReadOnlyDictionary<string, string> ExtendedAttributes,
    bool WhoisPrivacy);

public sealed record RegistrarRenewContext(RegistrarConnection Connection, RegistrarDomain Domain);

public sealed record RegistrarDomainContext(RegistrarConnection Connection, RegistrarDomain Domain);

public sealed record RegistrarNameserversContext(RegistrarConnection Connection, RegistrarDomain Domain);

public sealed record RegistrarFlagContext(RegistrarConnection Connection, RegistrarDomain Domain, bool Enabled);

public sealed record RegistrarContactContext(RegistrarConnection Connection, RegistrarDomain Domain);

public sealed record RegistrarDnsRecordContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

public sealed record RegistrarDnsRecordUpdateContext(
    RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Current, RegistrarDnsRecord Updated);

public sealed record RegistrarDnsRecordRemovalContext(RegistrarConnection Connection, RegistrarDomain Domain, RegistrarDnsRecord Record);

public sealed record RegistrarPricingContext;

public sealed record RegistrarTestConnectionContext(RegistrarConnection Connection);

public sealed record RegistrarDomainListContext(RegistrarConnection Connection, string? Cursor);

public sealed record RegistrarDnssecContext(
    RegistrarConnection Connection, RegistrarDomain Domain, IReadOnlyList<RegistrarDsRecord> Records);

public sealed record RegistrarSuggestionsContext(
    RegistrarConnection Connection, string Query, int Limit, IReadOnlyList<string> Tlds);

/// <summary>A registrar gave nothing usable: the panel shows the message and may try again later.</summary>
public class RegistrarUnavailableException(string message) : Exception(message);

/// <summary>The registrar verbs every registrar plug-in offers: orders, domain settings and DNS.</summary>
public interface IRegistrarPlugin
{
    Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(RegistrarAvailabilityContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(RegistrarRegisterContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(RegistrarTransferContext context, CancellationToken ct);

    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(RegistrarRenewContext context, CancellationToken ct);

    Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(RegistrarNameserversContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(RegistrarFlagContext context, CancellationToken ct);

    Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(RegistrarContactContext context, CancellationToken ct);

    Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(RegistrarDnsRecordContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(RegistrarDnsRecordUpdateContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(RegistrarDnsRecordRemovalContext context, CancellationToken ct);

    Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(RegistrarPricingContext context, CancellationToken ct);

    Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct);
}

/// <summary>The verbs on a domain's life at the registrar: activation, renewal and transfers out.</summary>
public interface IRegistrarOperationsPlugin
{
    Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(RegistrarFlagContext context, CancellationToken ct);
}

/// <summary>A registrar that lists the account's domains.</summary>
public interface IRegistrarDomainListPlugin
{
    Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(RegistrarDomainListContext context, CancellationToken ct);
}

/// <summary>A registrar that reads and sets DNSSEC.</summary>
public interface IRegistrarDnssecPlugin
{
    Task<ValueResult<IReadOnlyList<RegistrarDsRecord>, RegistrarRefusalReason>> GetDnssecAsync(RegistrarDomainContext context, CancellationToken ct);

    Task<OperationResult<RegistrarRefusalReason>> SetDnssecAsync(RegistrarDnssecContext context, CancellationToken ct);
}

/// <summary>A registrar that suggests names.</summary>
public interface IRegistrarSuggestionsPlugin
{
    Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>> GetSuggestionsAsync(RegistrarSuggestionsContext context, CancellationToken ct);
}
