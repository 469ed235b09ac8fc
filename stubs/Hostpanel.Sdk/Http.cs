// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>A plug-in's HTTP call that failed, by the way it failed.</summary>
public sealed class PluginHttpException(PluginHttpFault fault, Exception? inner = null)
    : Exception($"The HTTP call failed: {fault}.", inner)
{
    public PluginHttpFault Fault { get; } = fault;
}

/// <summary>Bounds a plug-in's HTTP calls in time, in where they may end and in how much they read.</summary>
public sealed class PluginHttp(TimeProvider time)
{
    /// <summary>
    /// Sends the request and answers once the headers are in; the call ends when the deadline passes
    /// on the clock, and a connection that cannot be made is unreachable.
    /// </summary>
    public async Task<HttpResponseMessage> SendAsync(
        HttpClient client, HttpRequestMessage request, TimeSpan deadline, CancellationToken ct)
    {
        using var timeout = new CancellationTokenSource(deadline, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            return await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token);
        }
        catch (OperationCanceledException) when (timeout.IsCancellationRequested && !ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.TimedOut);
        }
        catch (HttpRequestException exception)
        {
            throw new PluginHttpException(PluginHttpFault.Unreachable, exception);
        }
    }

    /// <summary>Refuses an answer whose final request left the base address's scheme and host.</summary>
    public static void EnsureFinalHost(HttpResponseMessage response, Uri baseUri)
    {
        var final = response.RequestMessage?.RequestUri;
        if (final is null
            || !string.Equals(final.Scheme, baseUri.Scheme, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(final.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase))
        {
            throw new PluginHttpException(PluginHttpFault.RedirectedAway);
        }
    }

    /// <summary>Reads the body, at most <paramref name="limit"/> bytes of it, within the deadline.</summary>
    public async Task<byte[]> ReadBoundedAsync(
        HttpResponseMessage response, int limit, TimeSpan deadline, CancellationToken ct)
    {
        using var timeout = new CancellationTokenSource(deadline, time);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token);
        try
        {
            await using var stream = await response.Content.ReadAsStreamAsync(linked.Token);
            using var body = new MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = await stream.ReadAsync(buffer, linked.Token)) > 0)
            {
                if (body.Length + read > limit)
                {
                    throw new PluginHttpException(PluginHttpFault.TooLarge);
                }
                body.Write(buffer, 0, read);
            }
            return body.ToArray();
        }
        catch (OperationCanceledException) when (timeout.IsCancellationRequested && !ct.IsCancellationRequested)
        {
            throw new PluginHttpException(PluginHttpFault.TimedOut);
        }
    }
}
