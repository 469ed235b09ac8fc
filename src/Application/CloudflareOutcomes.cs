/*
 * Maps the provider's refusal, unavailability and transfer-rejection enums onto the panel's
 * refusal and availability reasons, and builds the panel's value and operation result objects from
 * them. The switch mappings throw ArgumentOutOfRangeException for any enum value they do not list,
 * so callers must pass only values that belong to that mapping. NotFound and NoSandbox refusals
 * become distinct not-found and not-supported result kinds rather than refusals. Transfer
 * rejections can arrive as a list, and TransferReasonOf reduces the list to a single reason by
 * priority.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Application;

/// <summary>
/// Translation of the provider's contracts onto the panel's
/// reasons. The operations' answers are shared by every method
/// that can receive them, so the mapping belongs in one place.
/// </summary>
internal static class CloudflareOutcomes
{
    /// <summary>
    /// Reduce a refusal to the reason the plugin reports.
    /// </summary>
    public static RegistrarRefusalReason ReasonOf(CloudflareRefusal refusal) => refusal switch
    {
        CloudflareRefusal.AccessDenied => RegistrarRefusalReason.AccessDenied,
        CloudflareRefusal.NotFound => RegistrarRefusalReason.NotFound,
        CloudflareRefusal.NoSandbox => RegistrarRefusalReason.NotFound,
        CloudflareRefusal.DomainRejected => RegistrarRefusalReason.ExtensionNotSupported,
        _ => throw new ArgumentOutOfRangeException(nameof(refusal), refusal, "Not a Cloudflare refusal.")
    };

    /// <summary>
    /// Premium and unavailable names both become DomainUnavailable, and all three extension-related
    /// reasons become ExtensionNotSupported, so a registration refusal never distinguishes premium
    /// from taken.
    /// </summary>
    public static RegistrarRefusalReason RegistrationReasonOf(CloudflareUnavailableReason reason) => reason switch
    {
        CloudflareUnavailableReason.DomainUnavailable => RegistrarRefusalReason.DomainUnavailable,
        CloudflareUnavailableReason.DomainPremium => RegistrarRefusalReason.DomainUnavailable,
        CloudflareUnavailableReason.ExtensionNotSupportedViaApi => RegistrarRefusalReason.ExtensionNotSupported,
        CloudflareUnavailableReason.ExtensionNotSupported => RegistrarRefusalReason.ExtensionNotSupported,
        CloudflareUnavailableReason.ExtensionDisallowsRegistration => RegistrarRefusalReason.ExtensionNotSupported,
        _ => throw new ArgumentOutOfRangeException(nameof(reason), reason, "Not a Cloudflare reason.")
    };

    /// <summary>
    /// Only the two reasons that describe the name itself are answered here; extension-related
    /// reasons throw, so a caller must route those to RegistrationReasonOf or another refusal path
    /// before calling this.
    /// </summary>
    public static RegistrarAvailabilityReason AvailabilityReasonOf(CloudflareUnavailableReason reason) => reason switch
    {
        CloudflareUnavailableReason.DomainUnavailable => RegistrarAvailabilityReason.AlreadyRegistered,
        CloudflareUnavailableReason.DomainPremium => RegistrarAvailabilityReason.Premium,
        _ => throw new ArgumentOutOfRangeException(nameof(reason), reason, "Not a reason answered as a value.")
    };

    /// <summary>
    /// Priority is InvalidCredentials, then ExtensionNotSupported, then TransferNotAllowed. For
    /// example, [DomainLocked, InvalidAuthCode] gives InvalidCredentials, and [DnssecEnabled,
    /// ExtensionNotSupported] gives ExtensionNotSupported. An empty list matches neither check and
    /// falls through to TransferNotAllowed.
    /// </summary>
    public static RegistrarRefusalReason TransferReasonOf(IReadOnlyList<CloudflareTransferReason> reasons)
    {
        // Each reason is mapped once into a list before the two Contains checks; any reason
        // TransferKindOf does not list throws here before a result is chosen.
        List<RegistrarRefusalReason> kinds = reasons.Select(TransferKindOf).ToList();

        if (kinds.Contains(RegistrarRefusalReason.InvalidCredentials))
        {
            return RegistrarRefusalReason.InvalidCredentials;
        }

        return kinds.Contains(RegistrarRefusalReason.ExtensionNotSupported)
            ? RegistrarRefusalReason.ExtensionNotSupported
            : RegistrarRefusalReason.TransferNotAllowed;
    }

    /// <summary>
    /// The refusal goes through ReasonOf, so NoSandbox becomes a NotFound refusal reason here and
    /// any unlisted refusal throws.
    /// </summary>
    public static ValueResult<T, RegistrarRefusalReason> Refused<T>(CloudflareRefusal refusal) where T : class =>
        ValueResult<T, RegistrarRefusalReason>.Refused(ReasonOf(refusal));

    /// <summary>
    /// NotFound and NoSandbox become result kinds instead of refusals, so NoSandbox reports
    /// NotSupported here even though ReasonOf would give it a NotFound reason. Every other refusal
    /// falls back to Refused.
    /// </summary>
    public static ValueResult<T, RegistrarRefusalReason> ValueFailure<T>(CloudflareRefusal refusal) where T : class =>
        refusal switch
        {
            CloudflareRefusal.NotFound => ValueResult<T, RegistrarRefusalReason>.NotFound(),
            CloudflareRefusal.NoSandbox => ValueResult<T, RegistrarRefusalReason>.NotSupported(),
            _ => Refused<T>(refusal)
        };

    /// <summary>
    /// This is the operation-result counterpart of ValueFailure, with the same three-way split:
    /// NotFound, NotSupported, or a refusal carrying ReasonOf.
    /// </summary>
    public static OperationResult<RegistrarRefusalReason> ActionFailure(CloudflareRefusal refusal) => refusal switch
    {
        CloudflareRefusal.NotFound => OperationResult<RegistrarRefusalReason>.NotFound(),
        CloudflareRefusal.NoSandbox => OperationResult<RegistrarRefusalReason>.NotSupported(),
        _ => OperationResult<RegistrarRefusalReason>.Refused(ReasonOf(refusal))
    };

    /// <summary>
    /// Builds an AccessDenied refusal directly, without needing a CloudflareRefusal value.
    /// </summary>
    public static ValueResult<T, RegistrarRefusalReason> Denied<T>() where T : class =>
        ValueResult<T, RegistrarRefusalReason>.Refused(RegistrarRefusalReason.AccessDenied);

    /// <summary>
    /// Authorization-code problems become InvalidCredentials, extension problems become
    /// ExtensionNotSupported, and every domain, zone, lock or registry condition becomes
    /// TransferNotAllowed. DomainPremium is included in that last group, unlike in the registration
    /// mapping.
    /// </summary>
    private static RegistrarRefusalReason TransferKindOf(CloudflareTransferReason reason) => reason switch
    {
        CloudflareTransferReason.InvalidAuthCode => RegistrarRefusalReason.InvalidCredentials,
        CloudflareTransferReason.InvalidAuthCodeFormat => RegistrarRefusalReason.InvalidCredentials,
        CloudflareTransferReason.ExtensionNotSupportedViaApi => RegistrarRefusalReason.ExtensionNotSupported,
        CloudflareTransferReason.ExtensionNotSupported => RegistrarRefusalReason.ExtensionNotSupported,
        CloudflareTransferReason.DomainPremium => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.ExtensionDisallowsTransfer => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DomainNotExists => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DomainOnCloudflare => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DomainLocked => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.RegistryStatus => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DomainOutsideTransferWindow => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DomainMaxTerm => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DnssecEnabled => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.ZoneNotFound => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.ZoneStatusInvalid => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.InvalidZonePlan => RegistrarRefusalReason.TransferNotAllowed,
        CloudflareTransferReason.DomainUnsupported => RegistrarRefusalReason.TransferNotAllowed,
        _ => throw new ArgumentOutOfRangeException(nameof(reason), reason, "Not a Cloudflare reason.")
    };
}
