/*
 * Checks the plain rules the jobs rest on, through static helpers that take ordinary values and
 * give back null or false for input they refuse. No transport is involved, so each assertion pairs
 * one input with the exact value it produces, and many cases change just one field of a good
 * value. The cases cover connection settings, the text forms of CAA and TXT records, host names,
 * contacts, prices, how DNS records are matched, how transfer reasons are ranked, and how failed
 * replies are classified.
 */
using System.Net;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;
using static CloudflareRegistrar.Tests.Panel;

namespace CloudflareRegistrar.Tests;

/// <summary>The rules the jobs rest on.</summary>
public sealed class RuleTests
{
    [Fact]
    public void Connection_takes_its_environment_from_test_mode_and_only_cloudflares_address()
    {
        // Defaults are a valid account and token, so each case changes only the argument it is
        // checking.
        static CloudflareConnection? Create(bool testMode, string? url = null, string account = "abc123", string token = "to-ken_1")
            => CloudflareConnection.TryCreate(new RegistrarConnection(account, token, url, null, testMode));

        // Test mode picks the Sandbox environment; otherwise Production.
        Assert.Equal(CloudflareEnvironment.Sandbox, Create(testMode: true)!.Environment);
        Assert.Equal(CloudflareEnvironment.Production, Create(testMode: false)!.Environment);
        // The address is accepted with an upper-case host and a trailing slash, and a blank
        // address counts as none given.
        Assert.NotNull(Create(false, "https://API.cloudflare.com/client/v4/"));
        Assert.NotNull(Create(false, " "));
        // Any other address is refused: plain http, another port, a host that merely begins with
        // the expected one, another API version, or a query string.
        Assert.Null(Create(false, "http://api.cloudflare.com/client/v4"));
        Assert.Null(Create(false, "https://api.cloudflare.com:8443/client/v4"));
        Assert.Null(Create(false, "https://api.cloudflare.com.evil.test/client/v4"));
        Assert.Null(Create(false, "https://api.cloudflare.com/client/v5"));
        Assert.Null(Create(false, "https://api.cloudflare.com/client/v4?x=1"));
        // An account with a hyphen and a token with a space are both refused.
        Assert.Null(Create(false, account: "abc-123"));
        Assert.Null(Create(false, token: "to ken"));
    }

    [Fact]
    public void Caa_parses_the_three_parts_and_refuses_malformed_ones()
    {
        // Extra spaces are collapsed, the tag is lower-cased and the value's quotes are removed.
        Assert.Equal(new CloudflareCaa(0, "issue", "ca.example.net"), CloudflareCaa.TryParse(" 0  ISSUE   \"ca.example.net\" "));
        // A flag of 128 is accepted, and a quoted value may contain spaces.
        Assert.Equal(new CloudflareCaa(128, "iodef", "mailto:a b"), CloudflareCaa.TryParse("128 iodef \"mailto:a b\""));
        // An unquoted value is accepted, and ToText writes it back quoted.
        Assert.Equal("0 issue \"ca\"", CloudflareCaa.TryParse("0 issue ca")!.ToText());
        // Refused: a flag outside 0 to 255, a tag with a hyphen, a stray quote inside the value,
        // an unquoted value with a space, or a missing value.
        Assert.Null(CloudflareCaa.TryParse("256 issue ca"));
        Assert.Null(CloudflareCaa.TryParse("-1 issue ca"));
        Assert.Null(CloudflareCaa.TryParse("0 is-sue ca"));
        Assert.Null(CloudflareCaa.TryParse("0 issue \"c\"a\""));
        Assert.Null(CloudflareCaa.TryParse("0 issue c a"));
        Assert.Null(CloudflareCaa.TryParse("0 issue"));
    }

    [Fact]
    public void Txt_quotes_and_unquotes_escaped_strings()
    {
        // Worked case: a"b\c becomes "a\"b\\c", with the quote and the backslash each escaped and
        // the whole wrapped in quotes; Unquoted reverses it.
        Assert.Equal("\"a\\\"b\\\\c\"", CloudflareTxt.Quoted("a\"b\\c"));
        Assert.Equal("a\"b\\c", CloudflareTxt.Unquoted(CloudflareTxt.Quoted("a\"b\\c")));
        // Several quoted strings are joined with no space between them, and the spaces outside the
        // quotes are dropped.
        Assert.Equal("v=spf1 include:x", CloudflareTxt.Unquoted("\"v=spf1 \"  \"include:x\""));
        // An empty quoted string gives an empty string, but blank input gives null.
        Assert.Equal("", CloudflareTxt.Unquoted("\"\""));
        Assert.Null(CloudflareTxt.Unquoted("  "));
        // Refused: unquoted text, an unclosed quote, and an escape other than a quote or a
        // backslash.
        Assert.Null(CloudflareTxt.Unquoted("plain"));
        Assert.Null(CloudflareTxt.Unquoted("\"open"));
        Assert.Null(CloudflareTxt.Unquoted("\"bad \\x\""));
    }

    [Fact]
    public void Host_names_normalize_check_and_come_back_relative_to_the_zone()
    {
        // Names are trimmed and lower-cased, and trailing dots are dropped.
        Assert.Equal("example.com", CloudflareHostName.Normalize(" Example.COM.. "));
        // Refused: a single label, an empty label, a label starting with a hyphen, or an
        // underscore in a host name.
        Assert.Null(CloudflareHostName.Normalize("com"));
        Assert.Null(CloudflareHostName.Normalize("a..com"));
        Assert.Null(CloudflareHostName.Normalize("-a.com"));
        Assert.Null(CloudflareHostName.Normalize("under_score.com"));
        // Record names are looser: underscore labels, a leading * label and @ are allowed, but not
        // * inside a label or an empty label.
        Assert.True(CloudflareHostName.IsRecordName("_dmarc.Mail"));
        Assert.True(CloudflareHostName.IsRecordName("*.dev"));
        Assert.True(CloudflareHostName.IsRecordName("@"));
        Assert.False(CloudflareHostName.IsRecordName("a*.dev"));
        Assert.False(CloudflareHostName.IsRecordName("a..b"));
        // The zone apex maps to @ and deeper names drop the zone suffix, without regard to case; a
        // name outside the zone, or one that only ends in the same letters, gives null.
        Assert.Equal("@", CloudflareHostName.Relative("Example.com", "example.com"));
        Assert.Equal("www.dev", CloudflareHostName.Relative("WWW.dev.example.com", "example.com"));
        Assert.Null(CloudflareHostName.Relative("example.com.evil.test", "example.com"));
        Assert.Null(CloudflareHostName.Relative("badexample.com", "example.com"));
    }

    [Fact]
    public void Contact_is_complete_only_with_every_field_and_an_epp_phone()
    {
        // A +CC.number phone together with a lower-case country is complete.
        Assert.True(CloudflareContacts.IsComplete(Contact with { Phone = "+1.5555550100", Country = "us" }));
        // The phone must be + then one to three digits, one dot and digits: an extra dot, a space,
        // four country digits, no plus and an empty number all fail.
        Assert.False(CloudflareContacts.IsComplete(Contact with { Phone = "+44.20.7946" }));
        Assert.False(CloudflareContacts.IsComplete(Contact with { Phone = "+1 555" }));
        Assert.False(CloudflareContacts.IsComplete(Contact with { Phone = "+1234.5" }));
        Assert.False(CloudflareContacts.IsComplete(Contact with { Phone = "44.2079460000" }));
        Assert.False(CloudflareContacts.IsComplete(Contact with { Phone = "+44." }));
        // An empty Phone falls back to the structured PhoneNumber, whose number must be digits
        // only.
        Assert.True(CloudflareContacts.IsComplete(Contact with { Phone = "", PhoneNumber = new("44", "2079460000") }));
        Assert.False(CloudflareContacts.IsComplete(Contact with { PhoneNumber = new("44", "20 7946") }));
        // Country must have two letters, and a blank postal code makes the contact incomplete.
        Assert.False(CloudflareContacts.IsComplete(Contact with { Country = "GBR" }));
        Assert.False(CloudflareContacts.IsComplete(Contact with { PostalCode = " " }));
    }

    [Fact]
    public void Pricing_reads_plain_decimal_amounts_only()
    {
        // The currency is upper-cased, and the second amount may be missing.
        Assert.Equal(new RegistrarPremiumPrice("EUR", 12.50m, 9m), CloudflarePricing.TryRead("eur", "12.50", "9"));
        Assert.Equal(new RegistrarPremiumPrice("USD", 100m), CloudflarePricing.TryRead("USD", "100", null));
        // Refused: an amount that is not a number, a negative amount, a thousands separator, a
        // currency that is not three letters, and no currency at all.
        Assert.Null(CloudflarePricing.TryRead("USD", "100", "n/a"));
        Assert.Null(CloudflarePricing.TryRead("USD", "-1", null));
        Assert.Null(CloudflarePricing.TryRead("USD", "1,000", null));
        Assert.Null(CloudflarePricing.TryRead("US", "1", null));
        Assert.Null(CloudflarePricing.TryRead(null, "1", null));
    }

    [Fact]
    public void Dns_records_compare_by_the_line_and_accept_what_the_zone_can_hold()
    {
        var mx = Record(RegistrarDnsRecordType.MX, "@", "Mail.Example.com.", 300, 10);
        // Same compares type, host, priority and the normalised value, but not TTL: case and the
        // trailing dot on the MX host do not matter.
        Assert.True(CloudflareDnsRecords.Same(mx, mx with { Host = "@", Value = "mail.example.com", Ttl = 60 }));
        Assert.False(CloudflareDnsRecords.Same(mx, mx with { Priority = 20 }));
        Assert.False(CloudflareDnsRecords.Same(mx, mx with { Host = "www" }));
        var txt = Record(RegistrarDnsRecordType.TXT, "@", "Hello");
        // TXT values keep their case, so Hello and hello differ.
        Assert.False(CloudflareDnsRecords.Same(txt, txt with { Value = "hello" }));
        var caa = Record(RegistrarDnsRecordType.CAA, "@", "0 ISSUE ca");
        // CAA values are compared after parsing, and a value that does not parse is never the
        // same, not even as itself.
        Assert.True(CloudflareDnsRecords.Same(caa, caa with { Value = "0 issue \"ca\"" }));
        Assert.False(CloudflareDnsRecords.Same(caa with { Value = "bad" }, caa with { Value = "bad" }));

        // A TTL of 0 on the second record is satisfied by the first record's 300, but 600 is not.
        Assert.True(CloudflareDnsRecords.Satisfies(mx, mx with { Ttl = 0 }));
        Assert.False(CloudflareDnsRecords.Satisfies(mx, mx with { Ttl = 600 }));
        var a = Record(RegistrarDnsRecordType.A, "www", "192.0.2.1") with { Proxied = false };
        // Proxied must match, and an empty comment counts the same as none.
        Assert.False(CloudflareDnsRecords.Satisfies(a, a with { Proxied = true }));
        Assert.True(CloudflareDnsRecords.Satisfies(a, a with { Comment = "" }));
        Assert.False(CloudflareDnsRecords.Satisfies(a, a with { Comment = "web" }));

        // Proxying is allowed only on an A record with TTL 0; any set TTL must lie between 60 and
        // 86400.
        Assert.True(CloudflareDnsRecords.IsAcceptable(a with { Proxied = true }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(a with { Proxied = true, Ttl = 300 }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(txt with { Proxied = true }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(a with { Ttl = 59 }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(a with { Ttl = 86401 }));
        // MX needs a priority of at most 65535, CAA must parse, and the value must not be blank.
        Assert.False(CloudflareDnsRecords.IsAcceptable(mx with { Priority = null }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(mx with { Priority = 65536 }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(caa with { Value = "0 issue" }));
        Assert.False(CloudflareDnsRecords.IsAcceptable(a with { Value = " " }));
    }

    [Fact]
    public void Transfer_reasons_fold_to_the_strongest()
    {
        // Reasons are ranked rather than taking the first: an invalid code format outranks the
        // extension and the lock, and extension-not-supported-via-API counts as
        // ExtensionNotSupported and outranks the lock.
        Assert.Equal(RegistrarRefusalReason.InvalidCredentials, CloudflareOutcomes.TransferReasonOf(
            [CloudflareTransferReason.DomainLocked, CloudflareTransferReason.ExtensionNotSupported, CloudflareTransferReason.InvalidAuthCodeFormat]));
        Assert.Equal(RegistrarRefusalReason.ExtensionNotSupported, CloudflareOutcomes.TransferReasonOf(
            [CloudflareTransferReason.DomainLocked, CloudflareTransferReason.ExtensionNotSupportedViaApi]));
        // DNSSEC being on, or an empty list, folds to TransferNotAllowed.
        Assert.Equal(RegistrarRefusalReason.TransferNotAllowed, CloudflareOutcomes.TransferReasonOf([CloudflareTransferReason.DnssecEnabled]));
        Assert.Equal(RegistrarRefusalReason.TransferNotAllowed, CloudflareOutcomes.TransferReasonOf([]));
    }

    [Fact]
    public void Failures_are_classified_by_status_and_code_and_never_without_codes()
    {
        // Builds a failed reply carrying one error per code, where a code may be null.
        static CloudflareEnvelopeWire Errors(params int?[] codes) => new(false, [.. codes.Select(code => new CloudflareErrorWire(code, "m"))]);

        // 401 and 403 are AccessDenied whenever at least one error carries a code, so 403 with
        // codes null and 9 still counts.
        Assert.Equal(CloudflareRefusal.AccessDenied, CloudflareFailures.Classify(HttpStatusCode.Unauthorized, Errors(1), false));
        Assert.Equal(CloudflareRefusal.AccessDenied, CloudflareFailures.Classify(HttpStatusCode.Forbidden, Errors(null, 9), false));
        // A 404 is NotFound only when the third argument is true; otherwise it stays unclassified.
        Assert.Equal(CloudflareRefusal.NotFound, CloudflareFailures.Classify(HttpStatusCode.NotFound, Errors(7), true));
        Assert.Null(CloudflareFailures.Classify(HttpStatusCode.NotFound, Errors(7), false));
        // A 400 is DomainRejected when code 1007 is among its errors, while 1005 alone gives null.
        Assert.Equal(CloudflareRefusal.DomainRejected, CloudflareFailures.Classify(HttpStatusCode.BadRequest, Errors(1, 1007), false));
        Assert.Null(CloudflareFailures.Classify(HttpStatusCode.BadRequest, Errors(1005), false));
        // Null is returned when every code is null, when the reply reports success, or when there
        // is no reply.
        Assert.Null(CloudflareFailures.Classify(HttpStatusCode.Unauthorized, Errors((int?)null), false));
        Assert.Null(CloudflareFailures.Classify(HttpStatusCode.Unauthorized, new CloudflareEnvelopeWire(true, [new(1, "m")]), false));
        Assert.Null(CloudflareFailures.Classify(HttpStatusCode.Unauthorized, null, false));
    }
}
