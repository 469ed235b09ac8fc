using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Lifecycle;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>The credential and connection checks.</summary>
/// <remarks>
/// <para>
/// There is no free read at the account scope, so the connection test lists the accounts the token
/// belongs to and matches the configured identifier against them.
/// </para>
/// </remarks>
internal sealed class CloudflareAccountOperations(ICloudflareApi api, ILogger logger)
{
    /// <summary>
    /// None of these details names the account identifier or the token, because the grid shows
    /// them.
    /// </summary>
    private const string NotConfiguredDetail =
        "The account identifier or the API token is missing or not usable.";

    private const string AuthenticationFailedDetail = "Cloudflare refused the API token.";
    private const string UnreachableDetail = "Cloudflare could not be reached.";

    private readonly ICloudflareApi _api = api;
    private readonly ILogger _logger = logger;

    /// <summary>Tests the connection with the form's values.</summary>
    public async Task<PanelConnectionTestResult> TestConnectionAsync(
        RegistrarTestConnectionContext context,
        CancellationToken ct
    )
    {
        // An incomplete connection is reported as NotConfigured without any call to the API.
        var connection = CloudflareConnection.TryCreate(context.Connection);
        if (connection is null)
        {
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.NotConfigured);
        }

        try
        {
            var reply = await _api.ProbeAsync(connection, ct);
            // Only AccessDenied is reported as a credential problem; every other refusal is
            // reported as NetworkError.
            return reply.Refusal is null
                ? PanelConnectionTestResult.Connected()
                : PanelConnectionTestResult.Failed(
                    reply.Refusal is CloudflareRefusal.AccessDenied
                        ? PanelConnectionOutcome.AccessDenied
                        : PanelConnectionOutcome.NetworkError
                );
        }
        catch (CloudflareUnavailableException exception)
        {
            // Only the kind is logged, which keeps the connection's values out of the log.
            _logger.LogWarning(
                "The Cloudflare connection test failed: {Kind}.",
                exception.Kind
            );
            return PanelConnectionTestResult.Failed(PanelConnectionOutcome.NetworkError);
        }
    }

    /// <summary>The report the plugins grid reads.</summary>
    /// <remarks>
    /// <para>
    /// Reuses the connection test, so the grid and the form give one answer, and never names the
    /// configured account identifier or any credential.
    /// </para>
    /// </remarks>
    public async Task<PluginStatusReport> GetStatusAsync(
        RegistrarConnection connection,
        CancellationToken ct
    )
    {
        // The status runs the same test, so an unconfigured connection makes no request here
        // either.
        var result = await TestConnectionAsync(new RegistrarTestConnectionContext(connection), ct);
        // A new PanelConnectionOutcome value lands in the throwing arm until it gets its own case.
        return result.Outcome switch
        {
            PanelConnectionOutcome.Connected => new PluginStatusReport(PluginHealth.Healthy),
            PanelConnectionOutcome.NotConfigured => new PluginStatusReport(
                PluginHealth.Unhealthy,
                NotConfiguredDetail
            ),
            PanelConnectionOutcome.AccessDenied => new PluginStatusReport(
                PluginHealth.Unhealthy,
                AuthenticationFailedDetail
            ),
            PanelConnectionOutcome.NetworkError => new PluginStatusReport(
                PluginHealth.Unhealthy,
                UnreachableDetail
            ),
            _ => throw new ArgumentOutOfRangeException(
                nameof(connection),
                result.Outcome,
                "Not a known outcome."
            ),
        };
    }
}
