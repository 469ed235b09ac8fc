/*
 * Checks how CloudflareHttp handles bad answers: throttling, server failures and answers from
 * another address throw CloudflareUnavailableException with a kind, while a 404 comes back as an
 * ordinary reply. A fake handler also serves as the transport, answering every call with one
 * status and a "{}" body, and can claim the answer came from a different URI.
 */
using System.Net;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure;

namespace CloudflareRegistrar.Tests;

/// <summary>The one place a call to Cloudflare happens: what it makes of a bad answer.</summary>
public sealed class HttpTests
{
    private static readonly CloudflareConnection Connection = new("abc123", "token", CloudflareEnvironment.Production);

    [Fact]
    public async Task Rate_limits_server_errors_and_redirects_away_become_unavailable_with_their_kind()
    {
        // The default address is the https API address itself, so only the status decides the
        // outcome unless a caller passes another URI.
        static async Task<CloudflareFailureKind> KindOf(HttpStatusCode status, string answeredFrom = "https://api.cloudflare.com/client/v4/zones")
        {
            var http = new CloudflareHttp(new Answering(status, new Uri(answeredFrom)), TimeSpan.FromSeconds(5), TimeProvider.System);
            var fault = await Assert.ThrowsAsync<CloudflareUnavailableException>(
                () => http.SendAsync(Connection, new CloudflareCall("GetZone", HttpMethod.Get, "zones"), CancellationToken.None));
            return fault.Kind;
        }

        Assert.Equal(CloudflareFailureKind.RateLimited, await KindOf(HttpStatusCode.TooManyRequests));
        Assert.Equal(CloudflareFailureKind.ServerError, await KindOf(HttpStatusCode.ServiceUnavailable));
        Assert.Equal(CloudflareFailureKind.RedirectedAway, await KindOf(HttpStatusCode.OK, "https://elsewhere.test/client/v4/zones"));
        // The host matches here but the scheme is http, so the address check covers the scheme as
        // well as the host.
        Assert.Equal(CloudflareFailureKind.RedirectedAway, await KindOf(HttpStatusCode.OK, "http://api.cloudflare.com/client/v4/zones"));
    }

    [Fact]
    public async Task A_refusal_comes_back_as_a_reply_with_its_body()
    {
        // A null address makes the response carry the request as sent, so no redirect is seen and
        // only the 404 status matters.
        var http = new CloudflareHttp(new Answering(HttpStatusCode.NotFound, null), TimeSpan.FromSeconds(5), TimeProvider.System);
        var reply = await http.SendAsync(Connection, new CloudflareCall("GetZone", HttpMethod.Get, "zones"), CancellationToken.None);
        Assert.Equal(HttpStatusCode.NotFound, reply.Status);
        Assert.False(reply.IsSuccess);
        Assert.Equal("{}", reply.Body);
    }

    /// <summary>Answers every call with the status, as if it came from the address given (or the one asked).</summary>
    private sealed class Answering(HttpStatusCode status, Uri? answeredFrom) : HttpMessageHandler, IPanelTransport
    {
        /// <summary>
        /// disposeHandler false leaves this handler usable after the client built on it is
        /// disposed.
        /// </summary>
        public HttpClient CreateClient() => new(this, disposeHandler: false);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
            Task.FromResult(new HttpResponseMessage(status)
            {
                Content = new StringContent("{}"),
                RequestMessage = answeredFrom is null ? request : new HttpRequestMessage(request.Method, answeredFrom),
            });
    }
}
