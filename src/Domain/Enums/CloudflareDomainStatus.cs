namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// Where in the domain lifecycle Cloudflare's account currently places the registration.
/// </summary>
internal enum CloudflareDomainStatus
{
    /// <summary>In the account and published: live.</summary>
    Active = 1,

    /// <summary>In the account but not yet published.</summary>
    RegistrationPending = 2,

    /// <summary>A transfer is under way.</summary>
    TransferPending = 3,

    /// <summary>
    /// Numbering starts at 1 and continues here, so an unset zero never matches a lifecycle state.
    /// </summary>
    Expired = 4,
    Suspended = 5,
    RedemptionPeriod = 6,
    PendingDelete = 7
}
