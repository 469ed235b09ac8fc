namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// The DNSSEC state of the zone as Cloudflare holds it.
/// </summary>
internal enum CloudflareDnssecStatus
{
    /// <summary>
    /// Values start at 1, so a default zero names no status.
    /// </summary>
    Active = 1,
    Pending = 2,
    Disabled = 3,
    PendingDisabled = 4,
    Error = 5
}
