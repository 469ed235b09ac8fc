/*
 * Builds the plug-in the way a host would: an in-memory configuration section holding the account,
 * token and test-mode keys, a null logger, and a transport that reads seed.json from the test
 * output folder. Each Panel builds its own transport, so every instance starts from the same seed.
 * The same account, token and mode are repeated in a RegistrarConnection, because jobs receive the
 * connection with each call. The other members build the contexts and records the tests send, with
 * the defaults the tests rely on.
 */
using CloudflareApi;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Registrar;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

namespace CloudflareRegistrar.Tests;

/// <summary>
/// Does the panel's part the way the example host does: the plug-in made through its public
/// constructor with its configuration section, over the Cloudflare stand-in seeded afresh.
/// </summary>
internal sealed class Panel
{
    /// <summary>
    /// Defaults for the configured account and token; tests replace either one to provoke refusals.
    /// </summary>
    public const string Account = "0f3a6c1e9b2d4e7a8c5b1d2e3f4a5b6c";
    public const string Token = "local-token_0001";

    /// <summary>
    /// Passing null for account or token leaves that configuration key null, which the status test
    /// uses to leave the plug-in unconfigured.
    /// </summary>
    public Panel(bool testMode = false, string? account = Account, string? token = Token)
    {
        var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["api_username"] = account,
            ["api_key"] = token,
            ["test_mode"] = testMode ? "true" : "false",
        }).Build();
        Plugin = new CloudflareRegistrarPlugin(
            settings, NullLogger<CloudflareRegistrarPlugin>.Instance,
            new CloudflareApiTransport(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        // The third argument is the API address, and leaving it null keeps the default address;
        // the fourth is also left null, as in every test.
        Connection = new RegistrarConnection(account, token, null, null, testMode);
    }

    public CloudflareRegistrarPlugin Plugin { get; }

    /// <summary>
    /// The same plug-in object seen through the registrar and operations interfaces, so tests can
    /// call any verb without a cast.
    /// </summary>
    public IRegistrarPlugin Registrar => Plugin;

    public IRegistrarOperationsPlugin Operations => Plugin;

    public RegistrarConnection Connection { get; }

    /// <summary>
    /// A complete contact whose phone uses the +country.number form that
    /// CloudflareContacts.IsComplete requires.
    /// </summary>
    public static RegistrarContact Contact { get; } = new(
        "Ada", "Lovelace", null, "ada@example.org", "+44.2079460000", "12 St James's Square", null,
        "London", "Greater London", "SW1Y 4LB", "GB");

    public static readonly IReadOnlyDictionary<string, string> NoAttributes = new Dictionary<string, string>();

    /// <summary>
    /// In every context these helpers build, the domain name and the zone name are the same.
    /// </summary>
    public RegistrarDomainContext Domain(string name) => new(Connection, new RegistrarDomain(name, name));

    public RegistrarFlagContext Flag(string name, bool enabled) => new(Connection, new RegistrarDomain(name, name), enabled);

    /// <summary>
    /// Orders default to two years with privacy and auto-renew on; a contact can be swapped in to
    /// make the order incomplete.
    /// </summary>
    public RegistrarRegisterContext Order(string name, int years = 2, RegistrarContact? contact = null) =>
        new(Connection, name, years, contact ?? Contact, NoAttributes, WhoisPrivacy: true, AutoRenew: true);

    /// <summary>
    /// Records start with no Id, so they equal stored records once the stored Id is cleared.
    /// </summary>
    public static RegistrarDnsRecord Record(RegistrarDnsRecordType type, string host, string value, int ttl = 0, int? priority = null)
        => new(null, type, host, value, ttl, priority);
}
