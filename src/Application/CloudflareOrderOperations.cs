using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>The verbs Hostpanel asks of a registrar module: an availability
/// check, then the three order operations.</summary>
internal sealed class CloudflareOrderOperations
{
    private readonly ICloudflareApi _api;
    private readonly CloudflareDomainLoader _loader;

    public CloudflareOrderOperations(ICloudflareApi api, CloudflareDomainLoader loader)
    {
        _api = api;
        _loader = loader;
    }

    public async Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> CheckAvailabilityAsync(
        RegistrarAvailabilityContext context,
        CancellationToken ct)
    {
        // An unusable connection is denied before the name is parsed or the API is called.
        var connection = CloudflareConnection.TryCreate(context.Connection);
        if (connection is null)
            return CloudflareOutcomes.Denied<RegistrarAvailability>();

        // A name that does not parse is refused without asking Cloudflare.
        var domain = CloudflareDomainName.TryParse(context.DomainName);
        if (domain is null)
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>
                .Refused(RegistrarRefusalReason.InvalidDomain);

        var reply = await _api.CheckAvailabilityAsync(connection, domain, ct);
        if (reply.Refusal is { } refused)
            return CloudflareOutcomes.Refused<RegistrarAvailability>(refused);

        // WHY a refusal and not "available = false": "never" is a verdict on
        // the name, and Hostpanel acting on it stops the customer from ever
        // registering it somewhere that will. "tld_not_supported" is about this
        // registry, not the name.
        if (reply.Value.Reason is not { } reason)
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>
                .Done(new RegistrarAvailability(Available: true));

        // Only a reason that maps to DomainUnavailable is given as an answer about the name, as
        // unavailable with its own availability reason and any premium price. Every other mapped
        // reason refuses the check outright.
        var why = CloudflareOutcomes.RegistrationReasonOf(reason);
        if (why != RegistrarRefusalReason.DomainUnavailable)
            return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Refused(why);

        return ValueResult<RegistrarAvailability, RegistrarRefusalReason>.Done(
            new RegistrarAvailability(Available: false)
            {
                Reason = CloudflareOutcomes.AvailabilityReasonOf(reason),
                PremiumPrice = reply.Value.PremiumPrice,
            });
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> RegisterAsync(
        RegistrarRegisterContext context,
        CancellationToken ct)
    {
        // The connection is checked first, so a bad connection reports as denied even when the
        // name or term is also invalid.
        var connection = CloudflareConnection.TryCreate(context.Connection);
        if (connection is null)
            return CloudflareOutcomes.Denied<RegistrarOrder>();

        var domain = CloudflareDomainName.TryParse(context.DomainName);
        if (domain is null)
            return Refused(RegistrarRefusalReason.InvalidDomain);

        // WHY Cloudflare sells only whole-year terms; a recorded choice it
        // cannot carry out is a refusal, not something quietly rounded. The range
        // is the registry's own: one through ten years (Cloudflare, register
        // domain). A bad term is a rejected request, not a missing name.
        if (context.Years is < CloudflareLimits.MinYears or > CloudflareLimits.MaxYears)
            return Refused(RegistrarRefusalReason.RequestRejected);

        // WHY: a contact Cloudflare cannot carry is a contact it would turn away
        // vaguely — refused here, for what is wrong with it.
        if (!CloudflareContacts.IsComplete(context.Contact))
            return Refused(RegistrarRefusalReason.MissingContacts);

        // Any entry at all refuses the order, whatever its key or value, and it is reported as
        // TldNotSupported. Only an empty dictionary passes.
        var attributesRefusal = RefuseExtendedAttributes(context.ExtendedAttributes);
        if (attributesRefusal is not null)
            return attributesRefusal;

        // WHY before anything that checks the TLD or the balance: "still being
        // registered" is the verdict that stops the operator placing the order a
        // second time, so it outranks every reason a name cannot be ordered
        // afresh — the order exists already, and was being charged for.
        var answered = await AnswerFromHeldAsync(
            connection, domain, CloudflareWorkflowKind.Registration, ct);
        if (answered is not null)
            return answered;

        // Availability is read again at order time, after the held check. Here every reason
        // refuses, mapped through the registration mapping, unlike the standalone check, which can
        // answer Available: false.
        var availability = await _api.CheckAvailabilityAsync(connection, domain, ct);
        if (availability.Refusal is { } availabilityRefused)
            return CloudflareOutcomes.Refused<RegistrarOrder>(availabilityRefused);
        if (availability.Value.Reason is { } unavailable)
            return Refused(CloudflareOutcomes.RegistrationReasonOf(unavailable));

        // WHY a second check, of the TLD as such: availability answers about the
        // name, and a claimed name in a TLD Cloudflare cannot sell is still "not
        // taken". Without this the order would fail with Cloudflare's own words —
        // the name was free a moment ago — and present as the runtime misfiring,
        // when the fix is to hold the order for somebody else.
        var extension = await RefuseUnsupportedExtensionAsync(connection, domain, ct);
        if (extension is not null)
            return extension;

        // The number of years has already been held to one through ten, so it passes through
        // unchanged.
        var registration = new CloudflareRegistration(
            domain, context.Years, context.WhoisPrivacy, context.AutoRenew, context.Contact);

        // Every refusal above returns before this call, so an order refused for its input, its
        // contact, its attributes, its availability or its TLD never reaches the create.
        var workflow = await _api.RegisterAsync(connection, registration, ct);
        if (workflow.Refusal is { } refused)
            return CloudflareOutcomes.Refused<RegistrarOrder>(refused);

        return Ordered(operation: CloudflareOperations.Register, domain, workflow.Value);
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> TransferAsync(
        RegistrarTransferContext context,
        CancellationToken ct)
    {
        // The connection is checked before the sandbox test below, so an unusable connection is
        // denied, not reported as unsupported.
        var connection = CloudflareConnection.TryCreate(context.Connection);
        if (connection is null)
            return CloudflareOutcomes.Denied<RegistrarOrder>();

        // WHY a sandbox refuses a customer transfer before the name is read: the
        // sandbox posts no transfer, so an order against it would be a name held
        // in the ledger pointing at nothing — a control that answers, as if the
        // thing had been done. Refused at the trust boundary, where every other
        // operation against a connection that cannot be what was asked of it is
        // refused.
        if (connection.Environment == CloudflareEnvironment.Sandbox)
            return ValueResult<RegistrarOrder, RegistrarRefusalReason>.NotSupported();

        // The name is parsed after the sandbox test, so a sandbox connection answers NotSupported
        // even for a malformed name.
        var domain = CloudflareDomainName.TryParse(context.DomainName);
        if (domain is null)
            return Refused(RegistrarRefusalReason.InvalidDomain);

        // WHY refused up front: a TLD that takes an authorisation code cannot be
        // transferred by an order that carried none.
        if (domain.TakesAuthCode && string.IsNullOrWhiteSpace(context.EppCode))
            return Refused(RegistrarRefusalReason.AuthCodeRequired);

        // The contact is checked after the auth code, so a transfer missing both reports
        // AuthCodeRequired.
        if (!CloudflareContacts.IsComplete(context.Contact))
            return Refused(RegistrarRefusalReason.MissingContacts);

        // This uses the same rule as registration: any extended attribute refuses the transfer
        // before Cloudflare is asked anything about the name.
        var attributesRefusal = RefuseExtendedAttributes(context.ExtendedAttributes);
        if (attributesRefusal is not null)
            return attributesRefusal;

        // WHY ahead of the transferability check: a name the operator was placed
        // against, held at Cloudflare and inside its accept window, is asked at
        // destination — and the check would answer, truthfully, that it is no
        // longer at the losing registrar, which reads as nothing to report.
        var answered = await AnswerFromHeldAsync(
            connection, domain, CloudflareWorkflowKind.Transfer, ct);
        if (answered is not null)
            return answered;

        // WHY the supplied code rides the check as well as the transfer: the
        // check is the call that reads a name away from its registrar (Cloudflare,
        // Check transfer), and the code is the only credential that does —
        // posting it nowhere would leave every customer transfer without one.
        string? authCode = domain.TakesAuthCode ? context.EppCode!.Trim() : null;

        // The auth code is trimmed, and it is non-null only for a TLD that takes one. The
        // blank-code refusal above is what makes reading EppCode at that point non-null.
        var check = await _api.CheckTransferAsync(connection, domain, authCode, ct);
        if (check.Refusal is { } checkRefused)
            return CloudflareOutcomes.Refused<RegistrarOrder>(checkRefused);
        // All the reasons Cloudflare gives are folded into the single refusal reason the verb can
        // return.
        if (!check.Value.IsTransferable)
            return Refused(CloudflareOutcomes.TransferReasonOf(check.Value.Reasons));

        var transfer = new CloudflareTransfer(
            domain, authCode, context.WhoisPrivacy, context.Contact);

        // This transfer is posted only after the transferability check passed, and it carries the
        // same trimmed code that the check sent.
        var workflow = await _api.TransferInAsync(connection, transfer, ct);
        if (workflow.Refusal is { } refused)
            return CloudflareOutcomes.Refused<RegistrarOrder>(refused);

        return Ordered(operation: CloudflareOperations.TransferIn, domain, workflow.Value);
    }

    public async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> CheckDomainActiveAsync(
        RegistrarDomainContext context,
        CancellationToken ct)
    {
        // A held name answers as Done, not AlreadyDone, because this verb reports on a name
        // instead of placing an order. A loader refusal goes out through ValueFailure and not
        // Refused.
        var loaded = await _loader.LoadRegistrationAsync(context.Connection, context.Domain, ct);
        if (loaded.Refusal is { } refused)
            return CloudflareOutcomes.ValueFailure<RegistrarOrder>(refused);

        // A name Cloudflare reports in a non-held status reads as DomainNotFound, the same as one
        // it does not have.
        return IsHeld(loaded.Value.Status)
            ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(OrderOf(loaded.Value))
            : Refused(RegistrarRefusalReason.DomainNotFound);
    }

    /// <summary>
    /// Answers, outright, an order a previous attempt left standing — and
    /// <c>null</c> when there was none, which the order then proceeds past.
    /// </summary>
    /// <remarks>
    /// A name Cloudflare has after a recorded create result is one it may also
    /// have charged for; a second create is what spends a second year while the
    /// first is still answering. What settles it is the domain's own record.
    ///
    /// <para>"Not held" is a verdict about the name at this registrar, and it
    /// outranks every reason Cloudflare cannot sell the name afresh. A name the
    /// registry record does not know yet is answered from the workflow a previous
    /// attempt recorded.</para>
    /// </remarks>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>?> AnswerFromHeldAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CloudflareWorkflowKind kind,
        CancellationToken ct)
    {
        // A NotFound refusal is not final here. It sends the question on to the recorded workflow,
        // while any other refusal stops the order with its mapped reason.
        var information = await _api.GetRegistrationAsync(connection, domain, ct);
        if (information.Refusal is { } refused)
            // NotFound is the answer "the record is not there yet" takes
            // (Cloudflare, Get domain), so the workflow's own state is read instead.
            return refused == CloudflareRefusal.NotFound
                ? await AnswerFromWorkflowAsync(connection, domain, kind, ct)
                : CloudflareOutcomes.Refused<RegistrarOrder>(refused);

        // A record in a held status answers as AlreadyDone, so the caller places nothing. A record
        // in any other known status refuses with DomainNotFound, and the order stops here instead
        // of posting a fresh create. A status outside the known set throws from IsHeld.
        return IsHeld(information.Value.Status)
            ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(OrderOf(information.Value))
            : Refused(RegistrarRefusalReason.DomainNotFound);
    }

    /// <summary>
    /// Answers from the workflow a previous attempt recorded, for a name the
    /// registry record does not know yet.
    /// </summary>
    /// <remarks>
    /// A workflow still under way <i>is</i> the durable state: Cloudflare keeps
    /// it while the registry settles, and the retry that asks about it again must
    /// not order again (Cloudflare holds no idempotency key, and this code adds
    /// none). A workflow no longer under way answers nothing, and the order
    /// proceeds.
    /// </remarks>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>?> AnswerFromWorkflowAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CloudflareWorkflowKind kind,
        CancellationToken ct)
    {
        // The kind decides whether a registration or a transfer workflow is read. A NotFound here
        // means nothing is recorded at all, and it returns null so the order proceeds.
        var recorded = await _api.GetWorkflowAsync(connection, domain, kind, ct);
        if (recorded.Refusal is { } refused)
            // Nothing recorded either: not there is no answer at all. Anything
            // else the edge maps its way.
            return refused == CloudflareRefusal.NotFound
                ? null
                : CloudflareOutcomes.Refused<RegistrarOrder>(refused);

        // Only a workflow still under way answers, as a pending order with no expiry. A finished
        // workflow falls through to null, and the caller goes on to place the order.
        return recorded.Value.IsUnderWay
            // The order verb answered; expiry is asked afresh a pass later.
            ? ValueResult<RegistrarOrder, RegistrarRefusalReason>.AlreadyDone(
                new RegistrarOrder(Domain: domain.Name, ExpiresAt: null, Pending: true))
            : null;
    }

    /// <summary>
    /// Refuses a registration of a domain whose TLD Cloudflare cannot sell:
    /// when the extension is unknown to it, and when information about the
    /// extension says it cannot be registered.
    /// </summary>
    private async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>?> RefuseUnsupportedExtensionAsync(
        CloudflareConnection connection,
        CloudflareDomainName domain,
        CancellationToken ct)
    {
        // For an extension lookup, NotFound means the TLD itself is unknown, so it maps to
        // TldNotSupported and not DomainNotFound.
        var extension = await _api.GetExtensionAsync(connection, domain, ct);
        if (extension.Refusal is { } refused)
            return refused == CloudflareRefusal.NotFound
                // Cloudflare does not support this TLD — the one reply that names
                // the TLD rather than the operation.
                ? Refused(RegistrarRefusalReason.TldNotSupported)
                : CloudflareOutcomes.Refused<RegistrarOrder>(refused);

        return extension.Value.CanBeRegistered
            ? null
            : Refused(RegistrarRefusalReason.TldNotSupported);
    }

    /// <summary>
    /// Refuses a registration or transfer carrying entries Cloudflare's create
    /// and transfer posts have no field to carry.
    /// </summary>
    /// <remarks>
    /// Every Cloudflare TLD is a gTLD, so the attributes the extension-attribute
    /// contract defines — <c>dns.nameserver1</c>, <c>url.forward</c>,<c>url.frame</c>,
    /// <c>url.cloak</c>, <c>nomad</c>, <c>isprivacy</c> — are not fields in a
    /// create or transfer. A registrar receiving an unknown attribute must not
    /// proceed with registration. DNS inside the create goes through the DNS
    /// record endpoints; nameservers at the domain level are part of update
    /// domain, not the create (Cloudflare, Register domain, body.nameservers).
    /// </remarks>
    private static ValueResult<RegistrarOrder, RegistrarRefusalReason>? RefuseExtendedAttributes(
        IReadOnlyDictionary<string, string> attributes)
        => attributes.Count == 0
            ? null
            : Refused(RegistrarRefusalReason.TldNotSupported);

    /// <summary>
    /// Whether a domain's status holds a customer's right to it, and so
    /// answers a registration and a transfer alike.
    /// </summary>
    private static bool IsHeld(CloudflareDomainStatus status)
        => status switch
        {
            // The first three are what a billed cohort may point at: a name
            // Hostpanel orders again for its own disposition lives at one of
            // them (Cloudflare, domain statuses).
            CloudflareDomainStatus.Active => true,
            CloudflareDomainStatus.RegistrationPending => true,
            CloudflareDomainStatus.TransferPending => true,
            CloudflareDomainStatus.Expired => false,
            CloudflareDomainStatus.Suspended => false,
            CloudflareDomainStatus.RedemptionPeriod => false,
            CloudflareDomainStatus.PendingDelete => false,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, "Not a Cloudflare status."),
        };

    /// <summary>
    /// This produces the same order shape for both AnswerFromHeldAsync and CheckDomainActiveAsync.
    /// The name comes from the record, not from the request.
    /// </summary>
    private static RegistrarOrder OrderOf(CloudflareDomainInfo info)
        => new(
            Domain: info.Name.Name,
            ExpiresAt: info.ExpiresAt,
            // "Not at Active" rather than it-being-being-processed: a name in
            // any other held state is reported as pending.
            Pending: info.Status != CloudflareDomainStatus.Active);

    /// <summary>
    /// Turns a finished workflow into the order the verb returns.
    /// </summary>
    /// <remarks>
    /// The expiry comes from the workflow's own payload, so the outcome carries
    /// the date the workflow reports. The order is pending until the workflow
    /// has succeeded; a failed workflow is an unexpected answer.
    /// </remarks>
    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> Ordered(
        string operation,
        CloudflareDomainName domain,
        CloudflareWorkflow workflow)
    {
        // A failed workflow throws instead of returning a refusal, so the caller receives an
        // exception, not a ValueResult.
        if (workflow.State == CloudflareWorkflowState.Failed)
            throw CloudflareUnavailableException.Unexpected(
                operation, "the workflow failed for a reason the API does not document");

        // Any state other than Succeeded or Failed gives a pending order. The expiry is whatever
        // the workflow carries, and it may be absent.
        var finalised = workflow.State == CloudflareWorkflowState.Succeeded;
        return ValueResult<RegistrarOrder, RegistrarRefusalReason>.Done(
            new RegistrarOrder(domain.Name, workflow.ExpiresAt, Pending: !finalised));
    }

    private static ValueResult<RegistrarOrder, RegistrarRefusalReason> Refused(
        RegistrarRefusalReason reason) => ValueResult<RegistrarOrder, RegistrarRefusalReason>.Refused(reason);
}
