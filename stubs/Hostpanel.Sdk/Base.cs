// Stand-in for the hosting panel's plug-in SDK (Hostpanel.Sdk), which ships with the panel program
// and is served by no registry: only the members this plug-in and its host use.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Hostpanel.Sdk.Base;

/// <summary>The base of a registrar plug-in: its id, its configuration section and its logger.</summary>
public abstract class RegistrarProviderBase(string id, IConfiguration configuration, ILogger logger)
{
    public string Id { get; } = id;

    protected ILogger Logger { get; } = logger;

    /// <summary>The plug-in's configured value for the key, or empty text when it is not set.</summary>
    protected string GetConfig(string key) => configuration[key] ?? string.Empty;
}
