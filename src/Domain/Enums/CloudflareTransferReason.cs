namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// Stable, sanitized <c>400 unable_to_transfer_reason</c> subcode vocabulary.
/// Carries no contact or secret values.
/// </summary>
internal enum CloudflareTransferReason
{
    /// <summary>
    /// Numbering starts at 1, so a default or unset value matches no reason. Keep existing numbers
    /// when adding members.
    /// </summary>
    ExtensionNotSupportedViaApi = 1,
    ExtensionNotSupported = 2,
    DomainPremium = 3,
    ExtensionDisallowsTransfer = 4,
    DomainNotExists = 5,
    DomainOnCloudflare = 6,
    DomainLocked = 7,
    RegistryStatus = 8,
    DomainOutsideTransferWindow = 9,
    DomainMaxTerm = 10,
    InvalidAuthCode = 11,
    InvalidAuthCodeFormat = 12,
    DnssecEnabled = 13,
    ZoneNotFound = 14,
    ZoneStatusInvalid = 15,
    InvalidZonePlan = 16,
    DomainUnsupported = 17
}
