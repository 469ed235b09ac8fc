namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// Which of the two API bases a connection is made to.
/// </summary>
internal enum CloudflareEnvironment
{
    Production = 1,
    /// <summary>
    /// For Sandbox connections, domain suggestions are answered as not supported.
    /// </summary>
    Sandbox = 2
}
