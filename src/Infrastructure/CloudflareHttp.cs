using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure;

/// <summary>
/// The single point where a call to Cloudflare happens. It dials the base URL the plugin holds, checks the host the
/// answer came from, bounds the answer, and translates the ways a call to Cloudflare can go wrong into one domain
/// fault; so nothing else in the plugin needs to hold a socket.
/// </summary>
internal sealed class CloudflareHttp
{
    private const string AuthorizationScheme = "Bearer";
    private const string PreferHeader = "Prefer";
    private const string RespondAsyncPreference = "respond-async";
    private const string JsonMediaType = "application/json";

    private readonly IPanelTransport _transport;
    private readonly TimeSpan _deadline;
    private readonly PluginHttp _http;

    public CloudflareHttp(IPanelTransport transport, TimeSpan deadline, TimeProvider time)
    {
        _transport = transport;
        _deadline = deadline;
        _http = new PluginHttp(time);
    }

    /// <summary>
    /// Performs one call and hands back the status and the body of its answer. A 429 and a 5xx are held apart from
    /// any other bad answer here, because one of them may be asked again and the others are answered once.
    /// </summary>
    public async Task<CloudflareHttpReply> SendAsync(CloudflareConnection connection, CloudflareCall call, CancellationToken ct)
    {
        try
        {
            // The transport owns the client, so it is not disposed here. Only the request and the
            // response are.
            var client = _transport.CreateClient();
            using var request = Build(connection, call);
            using var response = await _http.SendAsync(client, request, _deadline, ct);
            // The host is checked before the status or the body is used.
            PluginHttp.EnsureFinalHost(response, connection.BaseUri);

            // A 429 or a 5xx throws before any body is read. Every other status, 4xx included,
            // comes back as a reply for the caller to judge.
            if (response.StatusCode == HttpStatusCode.TooManyRequests)
            {
                throw new CloudflareUnavailableException(call.Operation, CloudflareFailureKind.RateLimited, (int)response.StatusCode);
            }

            if (CloudflareStatusRanges.IsServerError(response.StatusCode))
            {
                throw new CloudflareUnavailableException(call.Operation, CloudflareFailureKind.ServerError, (int)response.StatusCode);
            }

            // The same deadline is passed again for reading the body.
            var body = await _http.ReadBoundedAsync(response, CloudflareLimits.MaxResponseBytes, _deadline, ct);
            return new CloudflareHttpReply(response.StatusCode, Encoding.UTF8.GetString(body));
        }
        catch (PluginHttpException fault)
        {
            // Only the kind of the transport fault is kept, so callers see one exception type.
            throw new CloudflareUnavailableException(call.Operation, KindOf(fault.Fault));
        }
    }

    /// <summary>
    /// Any fault not listed here counts as unreachable.
    /// </summary>
    private static CloudflareFailureKind KindOf(PluginHttpFault fault) => fault switch
    {
        PluginHttpFault.TooLarge => CloudflareFailureKind.TooLarge,
        PluginHttpFault.RedirectedAway => CloudflareFailureKind.RedirectedAway,
        PluginHttpFault.TimedOut => CloudflareFailureKind.TimedOut,
        _ => CloudflareFailureKind.Unreachable,
    };

    private static HttpRequestMessage Build(CloudflareConnection connection, CloudflareCall call)
    {
        // The path is resolved against the base URI. A base ending ".../a/b/" plus "c" gives
        // ".../a/b/c". Without the final slash it gives ".../a/c", and a path starting with "/"
        // drops the base path entirely.
        var request = new HttpRequestMessage(call.Method, new Uri(connection.BaseUri, call.PathAndQuery));
        request.Headers.Authorization = new AuthenticationHeaderValue(AuthorizationScheme, connection.Token);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonMediaType));

        if (call.FollowsRedirect)
        {
            request.Headers.Add(PreferHeader, RespondAsyncPreference);
        }

        if (call.Content is not null)
        {
            // This also sets Content-Type to application/json with charset utf-8.
            request.Content = new StringContent(call.Content, Encoding.UTF8, JsonMediaType);
        }

        return request;
    }
}

internal sealed record CloudflareHttpReply(HttpStatusCode Status, string Body)
{
    public bool IsSuccess => CloudflareStatusRanges.IsSuccess(Status);

    /// <summary>
    /// Only the length of the body is printed, never its text.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Status = ").Append((int)Status);
        builder.Append(", Body = ").Append(Body.Length).Append(" characters");
        return true;
    }
}
