// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>The panel's outgoing HTTP: the client a plug-in sends through, owned by the panel.</summary>
public interface IPanelTransport
{
    HttpClient CreateClient();
}

/// <summary>The answer of a connection test.</summary>
public sealed record PanelConnectionTestResult(PanelConnectionOutcome Outcome)
{
    public static PanelConnectionTestResult Connected() => new(PanelConnectionOutcome.Connected);

    public static PanelConnectionTestResult Failed(PanelConnectionOutcome outcome) => new(outcome);
}
