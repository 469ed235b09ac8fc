/*
 * Drives each registrar job through the plug-in's public interfaces and checks the result kind,
 * refusal reason or value that comes back. xUnit builds a new JobTests instance for every test, so
 * each test gets its own Panel over freshly seeded registrations such as held.com, taken.com,
 * locked.net and open.net, and changes made by one test never reach another. Tests that change
 * state act through one verb and then read back through another: they register and then read
 * DNSSEC, or transfer and then ask whether the domain is active. A second Panel built with test
 * mode on checks the verbs that answer NotSupported there.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Registrar;
using Hostpanel.Sdk.Plugins.Results;
using static CloudflareRegistrar.Tests.Panel;

namespace CloudflareRegistrar.Tests;

/// <summary>One test a job of the plug-in, through the plug-in interfaces against the Cloudflare stand-in.</summary>
public sealed class JobTests
{
    /// <summary>
    /// One no-cancellation token shared by every call, so the calls read shorter; no test cancels.
    /// </summary>
    private static readonly CancellationToken None = CancellationToken.None;
    /// <summary>
    /// Rebuilt for each test with the class instance, so a test may register, transfer or edit
    /// records without resetting anything afterwards.
    /// </summary>
    private readonly Panel _panel = new();

    [Fact]
    public async Task Availability_check_answers_free_taken_and_premium_names_and_refuses_unsold_extensions()
    {
        // Local helper so each assertion names only the domain; the result carries either a Value
        // or a refusal Reason, and each assertion reads whichever one it expects.
        async Task<ValueResult<RegistrarAvailability, RegistrarRefusalReason>> Check(string name)
            => await _panel.Registrar.CheckAvailabilityAsync(new(_panel.Connection, name), None);

        Assert.Equal(new RegistrarAvailability(true), (await Check("fresh.com")).Value);
        Assert.Equal(new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.AlreadyRegistered }, (await Check("taken.com")).Value);
        // The name is given with an upper-case letter and a trailing dot and still matches the
        // premium entry for gold.com, so the name is normalised before the lookup. The price is
        // the currency followed by two amounts.
        Assert.Equal(
            new RegistrarAvailability(false) { Reason = RegistrarAvailabilityReason.Premium, PremiumPrice = new("USD", 2500m, 85m) },
            (await Check("Gold.com.")).Value);
        // fresh.io is a well-formed name and is refused as an extension not sold, while not_a_name
        // fails the name check itself and is reported as InvalidDomain.
        Assert.Equal(RegistrarRefusalReason.ExtensionNotSupported, (await Check("fresh.io")).Reason);
        Assert.Equal(RegistrarRefusalReason.InvalidDomain, (await Check("not_a_name")).Reason);
    }

    [Fact]
    public async Task Register_orders_a_name_once_and_refuses_what_cannot_be_ordered()
    {
        // Three years are requested, so the expiry must fall on today's UTC date three years on;
        // Pending false shows the order completed straight away.
        var ordered = await _panel.Registrar.RegisterAsync(_panel.Order("fresh.com", years: 3), None);
        Assert.Equal(ResultKind.Done, ordered.Kind);
        Assert.False(ordered.Value!.Pending);
        Assert.Equal(DateTimeOffset.UtcNow.AddYears(3).Date, ordered.Value.ExpiresAt!.Value.UtcDateTime.Date);
        // The repeat order uses the default two years and still answers AlreadyDone, so the held
        // name is recognised before the term is compared.
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Registrar.RegisterAsync(_panel.Order("fresh.com"), None)).Kind);

        // Local helper that returns only the refusal reason, or null when the order went through.
        async Task<RegistrarRefusalReason?> Refusal(RegistrarRegisterContext order) => (await _panel.Registrar.RegisterAsync(order, None)).Reason;
        // A term of 0 years and one of 11 years are both rejected, while 2 and 3 years pass above.
        Assert.Equal(RegistrarRefusalReason.RequestRejected, await Refusal(_panel.Order("other.com", years: 0)));
        Assert.Equal(RegistrarRefusalReason.RequestRejected, await Refusal(_panel.Order("other.com", years: 11)));
        // A whitespace-only email makes the contact incomplete; that is reported as
        // MissingContacts rather than as a rejected request.
        Assert.Equal(RegistrarRefusalReason.MissingContacts, await Refusal(_panel.Order("other.com", contact: Contact with { Email = " " })));
        // Adding the extended attribute nomad to an otherwise good order turns it into
        // TldNotSupported.
        Assert.Equal(RegistrarRefusalReason.TldNotSupported, await Refusal(
            _panel.Order("other.com") with { ExtendedAttributes = new Dictionary<string, string> { ["nomad"] = "1" } }));
        // gold.com, which the availability check reports as premium, cannot be ordered through
        // this verb and answers DomainUnavailable.
        Assert.Equal(RegistrarRefusalReason.DomainUnavailable, await Refusal(_panel.Order("gold.com")));
        // A .us name is refused with TldNotSupported when ordered.
        Assert.Equal(RegistrarRefusalReason.TldNotSupported, await Refusal(_panel.Order("other.us")));
    }

    [Fact]
    public async Task Transfer_starts_a_pending_transfer_with_the_auth_code_and_refuses_what_cannot_move()
    {
        // Helper that builds the transfer on the given panel, or on the test's own when none is
        // given; the contact, the empty attributes and privacy on are fixed.
        async Task<ValueResult<RegistrarOrder, RegistrarRefusalReason>> Transfer(string name, string? code, Panel? panel = null)
            => await (panel ?? _panel).Registrar.TransferAsync(
                new((panel ?? _panel).Connection, name, code, Contact, NoAttributes, WhoisPrivacy: true), None);

        // On a test-mode panel the transfer answers NotSupported even with the right code for
        // taken.com; a separate Panel keeps _panel in production mode for the other cases.
        Assert.Equal(ResultKind.NotSupported, (await Transfer("taken.com", "Tr4nsfer-Code", new Panel(testMode: true))).Kind);
        // A whitespace-only code counts as no code and gives AuthCodeRequired, before any check of
        // the code itself.
        Assert.Equal(RegistrarRefusalReason.AuthCodeRequired, (await Transfer("taken.com", " ")).Reason);
        // A code that does not match gives InvalidCredentials, while locked.net with its own code
        // gives TransferNotAllowed.
        Assert.Equal(RegistrarRefusalReason.InvalidCredentials, (await Transfer("taken.com", "wrong")).Reason);
        Assert.Equal(RegistrarRefusalReason.TransferNotAllowed, (await Transfer("locked.net", "L0cked-Code")).Reason);
        // held.com is already in the account, so any code answers AlreadyDone.
        Assert.Equal(ResultKind.AlreadyDone, (await Transfer("held.com", "any")).Kind);
        // The right code padded with spaces is accepted, so the code is trimmed before use. The
        // order comes back pending and with no expiry.
        Assert.Equal(new RegistrarOrder("taken.com", null, Pending: true), (await Transfer("taken.com", " Tr4nsfer-Code ")).Value);
        // example.uk is accepted with no code at all, so the code is not required for every name.
        Assert.Equal(new RegistrarOrder("example.uk", null, Pending: true), (await Transfer("example.uk", null)).Value);
    }

    [Fact]
    public async Task Domain_active_answers_the_held_order_with_its_expiry_and_pending_unless_active()
    {
        // held.com is already active, so its order carries the stored expiry and Pending false.
        Assert.Equal(
            new RegistrarOrder("held.com", DateTimeOffset.Parse("2027-06-01T00:00:00+00:00"), Pending: false),
            (await _panel.Operations.CheckDomainActiveAsync(_panel.Domain("held.com"), None)).Value);
        // Starting the transfer puts taken.com into the account, so the check that follows finds
        // it and reports it as pending.
        await _panel.Registrar.TransferAsync(new(_panel.Connection, "taken.com", "Tr4nsfer-Code", Contact, NoAttributes, true), None);
        Assert.True((await _panel.Operations.CheckDomainActiveAsync(_panel.Domain("taken.com"), None)).Value!.Pending);
        // A name that is neither held nor in transfer answers NotFound rather than a refusal.
        Assert.Equal(ResultKind.NotFound, (await _panel.Operations.CheckDomainActiveAsync(_panel.Domain("nothere.com"), None)).Kind);
    }

    [Fact]
    public async Task Auto_renew_changes_the_flag_at_cloudflare_once()
    {
        // held.com starts with auto-renew on, so asking for on is AlreadyDone. Switching it off is
        // Done the first time and AlreadyDone on the repeat, which shows the change is kept in the
        // account state.
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Operations.SetAutoRenewAsync(_panel.Flag("held.com", true), None)).Kind);
        Assert.Equal(ResultKind.Done, (await _panel.Operations.SetAutoRenewAsync(_panel.Flag("held.com", false), None)).Kind);
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Operations.SetAutoRenewAsync(_panel.Flag("held.com", false), None)).Kind);
    }

    [Fact]
    public async Task Privacy_lock_and_outgoing_transfer_are_confirmed_from_the_registration()
    {
        // Whois privacy and the registrar lock can only be confirmed: asking for the state
        // held.com already has is AlreadyDone, and asking to switch either one off answers
        // NotSupported.
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Registrar.SetWhoisPrivacyAsync(_panel.Flag("held.com", true), None)).Kind);
        Assert.Equal(ResultKind.NotSupported, (await _panel.Registrar.SetWhoisPrivacyAsync(_panel.Flag("held.com", false), None)).Kind);
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Registrar.SetRegistrarLockAsync(_panel.Flag("held.com", true), None)).Kind);
        Assert.Equal(ResultKind.NotSupported, (await _panel.Registrar.SetRegistrarLockAsync(_panel.Flag("held.com", false), None)).Kind);
        // The outgoing transfer depends on the registration: held.com answers NotSupported while
        // open.net answers AlreadyDone.
        Assert.Equal(ResultKind.NotSupported, (await _panel.Operations.InitiateOutgoingTransferAsync(_panel.Domain("held.com"), None)).Kind);
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Operations.InitiateOutgoingTransferAsync(_panel.Domain("open.net"), None)).Kind);
    }

    [Fact]
    public async Task Verbs_without_a_cloudflare_operation_answer_not_supported_for_a_held_domain_only()
    {
        // Runs every verb that has no matching Cloudflare operation against one name and collects
        // their kinds in call order, so one assertion can cover all of them.
        async Task<ResultKind[]> Kinds(string name) =>
        [
            (await _panel.Registrar.RenewAsync(new(_panel.Connection, new(name, name)), None)).Kind,
            (await _panel.Operations.CancelTransferAsync(_panel.Domain(name), None)).Kind,
            (await _panel.Registrar.GetEppCodeAsync(_panel.Domain(name), None)).Kind,
            (await _panel.Registrar.SetNameserversAsync(new(_panel.Connection, new(name, name)), None)).Kind,
            (await _panel.Registrar.GetContactAsync(_panel.Domain(name), None)).Kind,
            (await _panel.Registrar.SetContactAsync(new(_panel.Connection, new(name, name)), None)).Kind,
        ];

        // A held domain answers NotSupported but an unknown one answers NotFound, so these verbs
        // still look the domain up before declining.
        Assert.All(await Kinds("held.com"), kind => Assert.Equal(ResultKind.NotSupported, kind));
        Assert.All(await Kinds("nothere.com"), kind => Assert.Equal(ResultKind.NotFound, kind));
        // Pricing takes no domain and is NotSupported outright.
        Assert.Equal(ResultKind.NotSupported, (await _panel.Registrar.GetTldPricingAsync(new(), None)).Kind);
    }

    [Fact]
    public async Task Dns_records_list_the_zones_supported_records_and_not_in_test_mode()
    {
        var records = (await _panel.Registrar.GetDnsRecordsAsync(_panel.Domain("held.com"), None)).Value!;
        // Hosts come back relative to the zone, with @ for the apex. The TXT value is unquoted,
        // the MX line shows no priority, and CAA is rebuilt as flags, tag and a quoted value.
        // Order follows the stored records.
        Assert.Equal(
            ["A @ 192.0.2.10 0", "AAAA @ 2001:db8::10 0", "CNAME www held.com 3600", "MX @ mail.held.com 3600", "TXT @ v=spf1 mx -all 0", "NS lab ns1.example.net 86400", "CAA @ 0 issue \"ca.example.net\" 0"],
            records.Select(record => $"{record.Type} {record.Host} {record.Value} {record.Ttl}"));
        // The MX priority is carried in its own field rather than in Value.
        Assert.Equal(10, records.Single(record => record.Type == RegistrarDnsRecordType.MX).Priority);
        var sandbox = new Panel(testMode: true);
        // In test mode reading DNS records answers NotSupported, even for held.com.
        Assert.Equal(ResultKind.NotSupported, (await sandbox.Registrar.GetDnsRecordsAsync(sandbox.Domain("held.com"), None)).Kind);
    }

    [Fact]
    public async Task Dns_record_add_adds_a_valid_record_once()
    {
        // The TXT value holds quotes; it goes in unquoted and must come back equal to what was
        // sent, apart from its Id.
        var record = Record(RegistrarDnsRecordType.TXT, "_check", "say \"hi\"", ttl: 300);
        Assert.Equal(ResultKind.Done, (await _panel.Registrar.AddDnsRecordAsync(new(_panel.Connection, new("held.com", "held.com"), record), None)).Kind);
        // Adding the same record again answers AlreadyDone instead of creating a duplicate.
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Registrar.AddDnsRecordAsync(new(_panel.Connection, new("held.com", "held.com"), record), None)).Kind);
        // The TTL of 30 is below what the record rules accept, and the answer is RequestRejected
        // rather than NotFound, even though the zone does not exist.
        Assert.Equal(RegistrarRefusalReason.RequestRejected, (await _panel.Registrar.AddDnsRecordAsync(
            new(_panel.Connection, new("nothere.com", "nothere.com"), record with { Ttl = 30 }), None)).Reason);
        var held = (await _panel.Registrar.GetDnsRecordsAsync(_panel.Domain("held.com"), None)).Value!;
        // Stored records carry an Id, so it is cleared before the comparison with the record as it
        // was sent.
        Assert.Contains(held, stored => stored with { Id = null } == record);
    }

    [Fact]
    public async Task Dns_record_update_finds_the_current_record_and_writes_the_updated_one()
    {
        // current matches the seeded MX line; updated changes value, TTL and priority all at once.
        var current = Record(RegistrarDnsRecordType.MX, "@", "mail.held.com", 3600, 10);
        var updated = Record(RegistrarDnsRecordType.MX, "@", "mx2.held.com", 300, 20);
        Assert.Equal(ResultKind.Done, (await _panel.Registrar.UpdateDnsRecordAsync(
            new(_panel.Connection, new("held.com", "held.com"), current, updated), None)).Kind);
        var mail = (await _panel.Registrar.GetDnsRecordsAsync(_panel.Domain("held.com"), None)).Value!
            .Where(record => record.Type == RegistrarDnsRecordType.MX);
        // Exactly one MX remains and it keeps the seeded record's Id, so the record was changed in
        // place and not added beside the old one.
        Assert.Equal(updated with { Id = "8277e0910d750195b448797616e091ad" }, Assert.Single(mail));
    }

    [Fact]
    public async Task Dns_record_delete_removes_it_and_a_missing_one_is_already_done()
    {
        // The host is in upper case and the value ends with a dot, yet the removal still finds the
        // stored www CNAME, so both are normalised before matching.
        var context = new RegistrarDnsRecordRemovalContext(
            _panel.Connection, new("held.com", "held.com"), Record(RegistrarDnsRecordType.CNAME, "WWW", "held.com."));
        Assert.Equal(ResultKind.Done, (await _panel.Registrar.DeleteDnsRecordAsync(context, None)).Kind);
        // Deleting a record that is already gone counts as AlreadyDone, not NotFound.
        Assert.Equal(ResultKind.AlreadyDone, (await _panel.Registrar.DeleteDnsRecordAsync(context, None)).Kind);
        Assert.DoesNotContain(
            (await _panel.Registrar.GetDnsRecordsAsync(_panel.Domain("held.com"), None)).Value!,
            record => record.Type == RegistrarDnsRecordType.CNAME);
    }

    [Fact]
    public async Task Dnssec_read_gives_the_ds_record_while_active_and_none_when_off()
    {
        // DNSSEC is a separate interface that the plug-in object also implements, reached by an
        // implicit reference conversion.
        IRegistrarDnssecPlugin dnssec = _panel.Plugin;
        // held.com has DNSSEC active and publishes exactly one DS record.
        Assert.Equal(
            [new RegistrarDsRecord(2371, 13, 2, "1F987CC6583E92DF0890718C42D8F2E4A2F8C2B1E1F9C3C1D2A6B7E8F9A0B1C2")],
            (await dnssec.GetDnssecAsync(_panel.Domain("held.com"), None)).Value!);
        await _panel.Registrar.RegisterAsync(_panel.Order("fresh.com"), None);
        // A name registered during the test has DNSSEC off, and the read gives an empty list
        // rather than a refusal.
        Assert.Empty((await dnssec.GetDnssecAsync(_panel.Domain("fresh.com"), None)).Value!);
    }

    [Fact]
    public async Task Dnssec_set_switches_off_for_an_empty_list_and_only_confirms_a_list()
    {
        IRegistrarDnssecPlugin dnssec = _panel.Plugin;
        // Helper that sends the given DS records for held.com and returns only the result kind;
        // with no arguments it sends an empty list.
        async Task<ResultKind> Set(params RegistrarDsRecord[] records)
            => (await dnssec.SetDnssecAsync(new(_panel.Connection, new("held.com", "held.com"), records), None)).Kind;

        var published = (await dnssec.GetDnssecAsync(_panel.Domain("held.com"), None)).Value!.Single();
        // The published record with its digest in lower case is AlreadyDone, so digests are
        // compared without regard to case.
        Assert.Equal(ResultKind.AlreadyDone, await Set(published with { Digest = published.Digest.ToLowerInvariant() }));
        // A record that differs from the published one, here by key tag, cannot be written and
        // answers NotSupported.
        Assert.Equal(ResultKind.NotSupported, await Set(published with { KeyTag = 1 }));
        // An empty list switches DNSSEC off: Done the first time, no DS record left afterwards,
        // and AlreadyDone on the repeat.
        Assert.Equal(ResultKind.Done, await Set());
        Assert.Empty((await dnssec.GetDnssecAsync(_panel.Domain("held.com"), None)).Value!);
        Assert.Equal(ResultKind.AlreadyDone, await Set());
    }

    [Fact]
    public async Task Suggestions_are_registrable_names_filtered_to_the_tlds_and_cut_to_the_limit()
    {
        IRegistrarSuggestionsPlugin suggestions = _panel.Plugin;
        async Task<ValueResult<IReadOnlyList<RegistrarSuggestion>, RegistrarRefusalReason>> Suggest(string term, int limit, params string[] tlds)
            => await suggestions.GetSuggestionsAsync(new(_panel.Connection, term, limit, tlds), None);

        // With com, net and uk allowed and a limit of 10, gold.com is left out as not registrable,
        // because the availability check reports it premium.
        Assert.Equal(["gold.net", "gold.uk"], (await Suggest("gold", 10, "com", "net", "uk")).Value!.Select(name => name.Name));
        // Spaces around the term are trimmed; with no TLD list and a limit of 2, only gold.net
        // comes back.
        Assert.Equal(["gold.net"], (await Suggest(" gold ", 2)).Value!.Select(name => name.Name));
        // A term that is only whitespace is refused as InvalidDomain.
        Assert.Equal(RegistrarRefusalReason.InvalidDomain, (await Suggest("  ", 5)).Reason);
        var sandbox = new Panel(testMode: true);
        // Suggestions answer NotSupported in test mode.
        Assert.Equal(ResultKind.NotSupported, (await ((IRegistrarSuggestionsPlugin)sandbox.Plugin).GetSuggestionsAsync(new(sandbox.Connection, "gold", 5, []), None)).Kind);
    }

    [Fact]
    public async Task Domain_list_reads_the_registrations_page_by_page_with_a_cursor()
    {
        IRegistrarDomainListPlugin list = _panel.Plugin;
        // Adds 50 registrations to the seeded ones, so the listing needs more than one page.
        for (var number = 0; number < 50; number++)
            await _panel.Registrar.RegisterAsync(_panel.Order($"name{number}.com"), None);

        // A null cursor reads the first page: 50 domains, beginning with the seeded held.com and
        // its expiry.
        var first = (await list.ListDomainsAsync(new(_panel.Connection, null), None)).Value!;
        Assert.Equal(50, first.Domains.Count);
        Assert.Equal(new RegistrarListedDomain(new("held.com", "held.com"), DateTimeOffset.Parse("2027-06-01T00:00:00+00:00")), first.Domains[0]);
        var second = (await list.ListDomainsAsync(new(_panel.Connection, first.NextCursor), None)).Value!;
        // The second page holds only the last two new names, so the account lists 52 names: the 50
        // added here and two it already held. With no more pages, NextCursor is null.
        Assert.Equal(["name48.com", "name49.com"], second.Domains.Select(domain => domain.Domain.Name));
        Assert.Null(second.NextCursor);
        // A whitespace-only cursor is refused as InvalidCursor rather than read as the first page.
        Assert.Equal(RegistrarRefusalReason.InvalidCursor, (await list.ListDomainsAsync(new(_panel.Connection, " "), None)).Reason);
    }

    [Fact]
    public async Task Connection_test_tells_connected_from_a_refused_token_and_missing_values()
    {
        // The connection test reports an outcome instead of a refusal: a token the account refuses
        // gives AccessDenied, and a missing account name gives NotConfigured.
        Assert.Equal(PanelConnectionOutcome.Connected, (await _panel.Registrar.TestConnectionAsync(new(_panel.Connection), None)).Outcome);
        Assert.Equal(PanelConnectionOutcome.AccessDenied, (await _panel.Registrar.TestConnectionAsync(
            new(_panel.Connection with { ApiKey = "other-token" }), None)).Outcome);
        Assert.Equal(PanelConnectionOutcome.NotConfigured, (await _panel.Registrar.TestConnectionAsync(
            new(_panel.Connection with { AccountName = null }), None)).Outcome);
    }

    [Fact]
    public async Task Status_reports_from_the_plugins_own_configuration()
    {
        // Status comes from the plug-in's configuration section and not from a
        // RegistrarConnection, so each case builds its own Panel with one setting changed.
        static async Task<PluginStatusReport> Status(Panel panel) => await ((IPluginStatus)panel.Plugin).GetStatusAsync(None);

        Assert.Equal(new PluginStatusReport(PluginHealth.Healthy), await Status(_panel));
        // A refused token gives Unhealthy together with this exact message.
        Assert.Equal(
            new PluginStatusReport(PluginHealth.Unhealthy, "Cloudflare refused the API token."),
            await Status(new Panel(token: "other-token")));
        // A missing account gives Unhealthy; only the health is checked.
        Assert.Equal(PluginHealth.Unhealthy, (await Status(new Panel(account: null))).Health);
    }

    [Fact]
    public async Task Every_verb_refuses_an_unusable_connection_and_a_name_it_cannot_read()
    {
        // A token containing a space cannot form a connection under the rules in RuleTests, and
        // every verb below answers AccessDenied for it.
        var unusable = _panel.Connection with { ApiKey = "bad token" };
        var domain = new RegistrarDomain("held.com", "held.com");
        Assert.Equal(RegistrarRefusalReason.AccessDenied, (await _panel.Registrar.CheckAvailabilityAsync(new(unusable, "fresh.com"), None)).Reason);
        Assert.Equal(RegistrarRefusalReason.AccessDenied, (await _panel.Registrar.RegisterAsync(_panel.Order("fresh.com") with { Connection = unusable }, None)).Reason);
        Assert.Equal(RegistrarRefusalReason.AccessDenied, (await ((IRegistrarDomainListPlugin)_panel.Plugin).ListDomainsAsync(new(unusable, null), None)).Reason);
        Assert.Equal(RegistrarRefusalReason.AccessDenied, (await _panel.Registrar.GetDnsRecordsAsync(new(unusable, domain), None)).Reason);
        Assert.Equal(RegistrarRefusalReason.AccessDenied, (await _panel.Registrar.SetRegistrarLockAsync(new(unusable, domain, true), None)).Reason);
        // A name with an empty label answers NotFound on verbs that act on a held domain, but
        // InvalidDomain when it is being registered.
        Assert.Equal(ResultKind.NotFound, (await _panel.Registrar.GetDnsRecordsAsync(_panel.Domain("held..com"), None)).Kind);
        Assert.Equal(ResultKind.NotFound, (await _panel.Registrar.SetWhoisPrivacyAsync(_panel.Flag("nothere.com", true), None)).Kind);
        Assert.Equal(RegistrarRefusalReason.InvalidDomain, (await _panel.Registrar.RegisterAsync(_panel.Order("held..com"), None)).Reason);
    }
}
