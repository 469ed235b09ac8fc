namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// Stable sub-classifications of an unavailable availability answer
/// (<c>available: false</c> cases).
/// </summary>
internal enum CloudflareUnavailableReason
{
    /// <summary>
    /// Numbered separately from CloudflareTransferReason, so members with the same name have
    /// different values.
    /// </summary>
    DomainUnavailable = 1,
    DomainPremium = 2,
    ExtensionNotSupportedViaApi = 3,
    ExtensionNotSupported = 4,
    ExtensionDisallowsRegistration = 5
}
