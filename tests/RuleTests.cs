using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace CloudflareRegistrar.Tests;

/// <summary>The domain rules the jobs rest on.</summary>
public sealed class RuleTests
{
    [Fact]
    public void Connection_takes_its_environment_from_test_mode_and_only_cloudflares_address()
    {
        static CloudflareConnection? Create(bool testMode, string? url = null, string account = "abc123", string token = "to-ken_1")
            => CloudflareConnection.TryCreate(new RegistrarConnection(account, token, url, null, testMode));

        Assert.Equal(CloudflareEnvironment.Sandbox, Create(testMode: true)!.Environment);
        Assert.Equal(CloudflareEnvironment.Production, Create(testMode: false)!.Environment);
        Assert.NotNull(Create(false, "https://API.cloudflare.com/client/v4/"));
        Assert.NotNull(Create(false, " "));
        Assert.Null(Create(false, "http://api.cloudflare.com/client/v4"));
        Assert.Null(Create(false, "https://api.cloudflare.com:8443/client/v4"));
        Assert.Null(Create(false, "https://api.cloudflare.com.evil.test/client/v4"));
        Assert.Null(Create(false, "https://api.cloudflare.com/client/v5"));
        Assert.Null(Create(false, "https://api.cloudflare.com/client/v4?x=1"));
        Assert.Null(Create(false, account: "abc-123"));
        Assert.Null(Create(false, token: "to ken"));
    }
}
