/*
 * Acts as the registrar plugin entry point, which the panel's interfaces call. The constructor
 * builds one HTTP layer, one API client and one domain loader, then hands them to a set of
 * operation groups. Each interface member forwards to exactly one group, except
 * GetTldPricingAsync, which answers NotSupported without calling anything. Members with no
 * provider operation go to the unsupported group, and they pass only the connection and domain
 * rather than the whole context. The status check is the one member without a context; it builds
 * its connection from the plugin's own configuration.
 */
using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// Implements several registrar capability interfaces plus status reporting. All of them are served
/// by the same instance and therefore by the same shared client.
/// </summary>
public sealed class CloudflareRegistrarPlugin
    : RegistrarProviderBase,
    IRegistrarOperationsPlugin,
    IRegistrarPlugin,
    IRegistrarDomainListPlugin,
    IRegistrarDnssecPlugin,
    IRegistrarSuggestionsPlugin,
    IPluginStatus
{
    /// <summary>
    /// This value is passed to the base constructor as the plugin's identifier.
    /// </summary>
    public const string PluginId = "cloudflareregistrar";

    /// <summary>
    /// Every group field is assigned once in the internal constructor. All groups that talk to the
    /// provider share the same client instance.
    /// </summary>
    private readonly CloudflareOrderOperations _orders;
    private readonly CloudflareSettingsOperations _settings;
    private readonly CloudflareDnsOperations _dns;
    private readonly CloudflareAccountOperations _account;
    private readonly CloudflareDomainListOperations _domainList;
    private readonly CloudflareDnssecOperations _dnssec;
    private readonly CloudflareSuggestionsOperations _suggestions;
    /// <summary>
    /// This group is built with only the loader and no client, so it cannot call provider
    /// operations itself.
    /// </summary>
    private readonly CloudflareUnsupportedOperations _unsupported;

    /// <summary>
    /// The public constructor fills in the default response deadline and the system clock, then
    /// defers all construction to the internal overload.
    /// </summary>
    public CloudflareRegistrarPlugin(
        IConfiguration configuration,
        ILogger<CloudflareRegistrarPlugin> logger,
        IPanelTransport transport)
        : this(configuration, logger, transport, CloudflareLimits.ResponseDeadline, TimeProvider.System)
    {
    }

    /// <summary>
    /// The internal overload takes the deadline and TimeProvider explicitly, so callers inside the
    /// assembly can control timing while the public constructor fixes both values.
    /// </summary>
    internal CloudflareRegistrarPlugin(
        IConfiguration configuration,
        ILogger<CloudflareRegistrarPlugin> logger,
        IPanelTransport transport,
        TimeSpan deadline,
        TimeProvider time)
        : base(PluginId, configuration, logger)
    {
        // The deadline and clock reach only the HTTP layer, so every provider call from every
        // group runs under the same deadline. The logger is shared by the client and the account
        // group.
        var client = new CloudflareApiClient(new CloudflareHttp(transport, deadline, time), logger);
        // A single loader wraps the same client and is shared by the order, settings, DNS, DNSSEC
        // and unsupported groups.
        var loader = new CloudflareDomainLoader(client);

        _orders = new CloudflareOrderOperations(client, loader);
        _settings = new CloudflareSettingsOperations(client, loader);
        _dns = new CloudflareDnsOperations(client, loader);
        // The account group is the only one given the logger besides the client. It serves both
        // the connection test and the status report.
        _account = new CloudflareAccountOperations(client, logger);
        // The domain-list and suggestions groups get only the client, without the loader.
        _domainList = new CloudflareDomainListOperations(client);
        _dnssec = new CloudflareDnssecOperations(client, loader);
        _suggestions = new CloudflareSuggestionsOperations(client);
        _unsupported = new CloudflareUnsupportedOperations(loader);
    }

    public Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context, CancellationToken ct) => _orders.CheckAvailabilityAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context, CancellationToken ct) => _orders.RegisterAsync(context, ct);

    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context, CancellationToken ct) => _orders.TransferAsync(context, ct);

    /// <summary>
    /// Registrations cannot be renewed here: the API exposes no
    /// operation for that.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RenewAsync(
        RegistrarRenewContext context, CancellationToken ct) =>
        _unsupported.ValueAsync<RegistrarOrder>(context.Connection, context.Domain, ct);

    /// <summary>
    /// The domain-active check is answered by the order group, not by settings.
    /// </summary>
    public Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(RegistrarDomainContext context, CancellationToken ct) => _orders.CheckDomainActiveAsync(context, ct);

    /// <summary>
    /// Cloudflare exposes no operation for this.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> CancelTransferAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _unsupported.ActionAsync(context.Connection, context.Domain, ct);

    /// <summary>
    /// The outgoing transfer is handled by the settings group rather than the order group that
    /// handles incoming transfers.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> InitiateOutgoingTransferAsync(
        RegistrarDomainContext context, CancellationToken ct) => _settings.InitiateOutgoingTransferAsync(context, ct);

    /// <summary>
    /// EPP code retrieval, nameserver changes and contact reads and writes all go to the
    /// unsupported group.
    /// </summary>
    public Task<ValueResult<RegistrarEppCode, RegistrarRefusalReason>> GetEppCodeAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _unsupported.ValueAsync<RegistrarEppCode>(context.Connection, context.Domain, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetNameserversAsync(
        RegistrarNameserversContext context, CancellationToken ct) =>
        _unsupported.ActionAsync(context.Connection, context.Domain, ct);

    /// <summary>
    /// Auto-renew, WHOIS privacy and registrar lock are all flag changes handled by the settings
    /// group.
    /// </summary>
    public Task<OperationResult<RegistrarRefusalReason>> SetAutoRenewAsync(RegistrarFlagContext context, CancellationToken ct) => _settings.SetAutoRenewAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetWhoisPrivacyAsync(RegistrarFlagContext context, CancellationToken ct) => _settings.SetWhoisPrivacyAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetRegistrarLockAsync(RegistrarFlagContext context, CancellationToken ct) =>
        _settings.SetRegistrarLockAsync(context, ct);

    public Task<ValueResult<RegistrarContact, RegistrarRefusalReason>> GetContactAsync(
        RegistrarDomainContext context, CancellationToken ct) =>
        _unsupported.ValueAsync<RegistrarContact>(context.Connection, context.Domain, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetContactAsync(
        RegistrarContactContext context, CancellationToken ct) =>
        _unsupported.ActionAsync(context.Connection, context.Domain, ct);

    /// <summary>
    /// The four DNS record members all forward unchanged to the DNS group.
    /// </summary>
    public Task<ValueResult<IReadOnlyList<RegistrarDnsRecord>, RegistrarRefusalReason>> GetDnsRecordsAsync(RegistrarDomainContext context, CancellationToken ct) => _dns.GetDnsRecordsAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> AddDnsRecordAsync(RegistrarDnsRecordContext context, CancellationToken ct) => _dns.AddDnsRecordAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> UpdateDnsRecordAsync(RegistrarDnsRecordUpdateContext context, CancellationToken ct) => _dns.UpdateDnsRecordAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> DeleteDnsRecordAsync(RegistrarDnsRecordRemovalContext context, CancellationToken ct) => _dns.DeleteDnsRecordAsync(context, ct);

    /// <summary>
    /// Not offered.
    /// </summary>
    public Task<ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>> GetTldPricingAsync(
        RegistrarPricingContext context, CancellationToken ct) =>
        Task.FromResult(ValueResult<IReadOnlyList<RegistrarTldPricing>, RegistrarRefusalReason>
            .NotSupported());

    /// <summary>
    /// The connection test uses the connection supplied in the context, unlike GetStatusAsync.
    /// </summary>
    public Task<PanelConnectionTestResult> TestConnectionAsync(RegistrarTestConnectionContext context, CancellationToken ct) => _account.TestConnectionAsync(context, ct);

    public Task<ValueResult<RegistrarDomainPage, RegistrarRefusalReason>> ListDomainsAsync(
        RegistrarDomainListContext context, CancellationToken ct) => _domainList.ListDomainsAsync(context, ct);

    /// <summary>
    /// DNSSEC reads and writes both go to the DNSSEC group.
    /// </summary>
    public Task<ValueResult<IReadOnlyList<RegistrarDsRecord>, RegistrarRefusalReason>> GetDnssecAsync(RegistrarDomainContext context, CancellationToken ct) => _dnssec.GetDnssecAsync(context, ct);

    public Task<OperationResult<RegistrarRefusalReason>> SetDnssecAsync(RegistrarDnssecContext context, CancellationToken ct) =>
        _dnssec.SetDnssecAsync(context, ct);

    public Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>> GetSuggestionsAsync(
        RegistrarSuggestionsContext context, CancellationToken ct) => _suggestions.GetSuggestionsAsync(context, ct);

    /// <summary>
    /// No context is available here, so the connection is built from the plugin configuration
    /// through CloudflareSettings.ToConnection before the account group checks status.
    /// </summary>
    public Task<PluginStatusReport> GetStatusAsync(CancellationToken ct) => _account.GetStatusAsync(CloudflareSettings.ToConnection(GetConfig), ct);
}
