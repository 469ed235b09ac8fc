// Stand-in for Cloudflare's registrar and DNS API, which these machines cannot reach: the panel's
// transport over one in-process handler, so the account the handler holds lives across calls.
using Hostpanel.Sdk.Plugins.Provisioning;

namespace CloudflareApi;

/// <summary>Hands the plug-in clients that all reach the same in-memory Cloudflare account.</summary>
public sealed class CloudflareApiTransport(string seedPath) : IPanelTransport
{
    private readonly CloudflareApiHandler _handler = new(seedPath);

    public HttpClient CreateClient() => new(_handler, disposeHandler: false);
}
