// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Lifecycle;

/// <summary>The report the plugins grid shows for a plug-in.</summary>
public sealed record PluginStatusReport(PluginHealth Health, string? Detail = null);

/// <summary>A plug-in that reports its own status to the plugins grid.</summary>
public interface IPluginStatus
{
    Task<PluginStatusReport> GetStatusAsync(CancellationToken ct);
}
