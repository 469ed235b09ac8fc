using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// One Registrar-managed domain: its name, its status, its expiry, and whether auto-renew,
    /// privacy and the transfer lock are on.
    /// </summary>
    internal sealed record CloudflareDomainInfo(
        CloudflareDomainName Name,
        CloudflareDomainStatus Status,
        DateTimeOffset? ExpiresAt,
        bool AutoRenew,
        bool Privacy,
        bool Locked);
}
