namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>The API's lower-case words, and the enums they stand for.</summary>
/// <remarks>
/// <para>
/// String comparison is not ordinal on every .NET platform, so all of these tables are
/// ordinal on every path: a word is the same on Windows, Linux, and macOS.
/// </para>
/// </remarks>
internal static class CloudflareWords
{
    public const string StandardTier = "standard";
    public const string PremiumTier = "premium";

    /// <summary>
    /// Keys must match the API's words exactly: with the ordinal comparer "Active" or "ACTIVE" is
    /// unknown and maps to null, not to Active. "active" also appears in the DNSSEC table, so each
    /// family of words keeps its own table.
    /// </summary>
    private static readonly Dictionary<string, CloudflareDomainStatus> Statuses =
        new(StringComparer.Ordinal)
        {
            ["active"] = CloudflareDomainStatus.Active,
            ["registration_pending"] = CloudflareDomainStatus.RegistrationPending,
            ["transfer_pending"] = CloudflareDomainStatus.TransferPending,
            ["expired"] = CloudflareDomainStatus.Expired,
            ["suspended"] = CloudflareDomainStatus.Suspended,
            ["redemption_period"] = CloudflareDomainStatus.RedemptionPeriod,
            ["pending_delete"] = CloudflareDomainStatus.PendingDelete,
        };

    private static readonly Dictionary<string, CloudflareWorkflowState> States =
        new(StringComparer.Ordinal)
        {
            ["pending"] = CloudflareWorkflowState.Pending,
            ["in_progress"] = CloudflareWorkflowState.InProgress,
            ["action_required"] = CloudflareWorkflowState.ActionRequired,
            ["blocked"] = CloudflareWorkflowState.Blocked,
            ["succeeded"] = CloudflareWorkflowState.Succeeded,
            ["failed"] = CloudflareWorkflowState.Failed,
        };

    private static readonly Dictionary<string, CloudflarePrivacyMode> PrivacyModes =
        new(StringComparer.Ordinal)
        {
            ["off"] = CloudflarePrivacyMode.Off,
            ["redaction"] = CloudflarePrivacyMode.Redaction,
        };

    /// <summary>
    /// Several words here also appear in TransferReasons but map to a different enum, so the two
    /// tables are looked up separately. Exact matching keeps "extension_not_supported" and
    /// "extension_not_supported_via_api" apart.
    /// </summary>
    private static readonly Dictionary<string, CloudflareUnavailableReason> Reasons =
        new(StringComparer.Ordinal)
        {
            ["domain_unavailable"] = CloudflareUnavailableReason.DomainUnavailable,
            ["domain_premium"] = CloudflareUnavailableReason.DomainPremium,
            ["extension_not_supported_via_api"] = CloudflareUnavailableReason.ExtensionNotSupportedViaApi,
            ["extension_not_supported"] = CloudflareUnavailableReason.ExtensionNotSupported,
            ["extension_disallows_registration"] = CloudflareUnavailableReason.ExtensionDisallowsRegistration,
        };

    private static readonly Dictionary<string, CloudflareTransferReason> TransferReasons =
        new(StringComparer.Ordinal)
        {
            ["extension_not_supported_via_api"] = CloudflareTransferReason.ExtensionNotSupportedViaApi,
            ["extension_not_supported"] = CloudflareTransferReason.ExtensionNotSupported,
            ["domain_premium"] = CloudflareTransferReason.DomainPremium,
            ["extension_disallows_transfer"] = CloudflareTransferReason.ExtensionDisallowsTransfer,
            ["domain_not_exists"] = CloudflareTransferReason.DomainNotExists,
            ["domain_on_cloudflare"] = CloudflareTransferReason.DomainOnCloudflare,
            ["domain_locked"] = CloudflareTransferReason.DomainLocked,
            ["registry_status"] = CloudflareTransferReason.RegistryStatus,
            ["domain_outside_transfer_window"] = CloudflareTransferReason.DomainOutsideTransferWindow,
            ["domain_max_term"] = CloudflareTransferReason.DomainMaxTerm,
            ["invalid_auth_code"] = CloudflareTransferReason.InvalidAuthCode,
            ["invalid_auth_code_format"] = CloudflareTransferReason.InvalidAuthCodeFormat,
            ["dnssec_enabled"] = CloudflareTransferReason.DnssecEnabled,
            ["zone_not_found"] = CloudflareTransferReason.ZoneNotFound,
            ["zone_status_invalid"] = CloudflareTransferReason.ZoneStatusInvalid,
            ["invalid_zone_plan"] = CloudflareTransferReason.InvalidZonePlan,
            ["domain_unsupported"] = CloudflareTransferReason.DomainUnsupported,
        };

    /// <summary>
    /// "pending-disabled" is written with a hyphen, unlike the underscores in the other tables; the
    /// key must keep that spelling to match.
    /// </summary>
    private static readonly Dictionary<string, CloudflareDnssecStatus> DnssecStatuses =
        new(StringComparer.Ordinal)
        {
            ["active"] = CloudflareDnssecStatus.Active,
            ["pending"] = CloudflareDnssecStatus.Pending,
            ["disabled"] = CloudflareDnssecStatus.Disabled,
            ["pending-disabled"] = CloudflareDnssecStatus.PendingDisabled,
            ["error"] = CloudflareDnssecStatus.Error,
        };

    /// <summary>Maps a status word to its enum, or <c>null</c> for a word this module does not know.</summary>
    public static CloudflareDomainStatus? StatusOf(string word) => Lookup(Statuses, word);

    /// <summary>Maps a workflow-state word to its enum, or <c>null</c> for an unknown word.</summary>
    public static CloudflareWorkflowState? StateOf(string word) => Lookup(States, word);

    /// <summary>Maps a privacy-mode word to its enum, or <c>null</c> for an unknown word.</summary>
    public static CloudflarePrivacyMode? PrivacyModeOf(string word) => Lookup(PrivacyModes, word);

    /// <summary>Maps a refusal-reason word to its enum, or <c>null</c> for an unknown word.</summary>
    public static CloudflareUnavailableReason? ReasonOf(string word) => Lookup(Reasons, word);

    /// <summary>Maps a transfer-refusal word to its enum, or <c>null</c> for an unknown word.</summary>
    public static CloudflareTransferReason? TransferReasonOf(string word) =>
        Lookup(TransferReasons, word);

    /// <summary>Maps a DNSSEC status word to its enum, or <c>null</c> for an unknown word.</summary>
    public static CloudflareDnssecStatus? DnssecStatusOf(string word) => Lookup(DnssecStatuses, word);

    /// <summary>The API's word for a DNSSEC status.</summary>
    public static string WordOf(CloudflareDnssecStatus status) =>
        WordIn(DnssecStatuses, status)
        ?? throw new ArgumentOutOfRangeException(nameof(status), status, "Not a DNSSEC status.");

    /// <summary>The API's word for a privacy mode.</summary>
    public static string WordOf(CloudflarePrivacyMode mode) =>
        WordIn(PrivacyModes, mode)
        ?? throw new ArgumentOutOfRangeException(nameof(mode), mode, "Not a privacy mode.");

    /// <summary>
    /// Reverse lookup by linear scan, which is enough for tables of two and five entries. It
    /// returns the first word whose value matches, and Dictionary order is not a stated contract,
    /// so each enum value should have only one word in the table. A value with no word, such as an
    /// undefined cast, gives null, and WordOf turns that into an exception.
    /// </summary>
    private static string? WordIn<T>(Dictionary<string, T> table, T value)
        where T : struct, Enum
    {
        foreach (var (word, mapped) in table)
        {
            // Generic T has no == operator, so equality goes through the default comparer.
            if (EqualityComparer<T>.Default.Equals(mapped, value))
            {
                return word;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes a nullable word so that a null from the API maps to null. Without the check,
    /// TryGetValue would throw ArgumentNullException on a null key.
    /// </summary>
    private static T? Lookup<T>(Dictionary<string, T> table, string? word)
        where T : struct
    {
        // Unknown words give null rather than throwing, so a new word from the API reaches the
        // caller as "unknown" instead of failing the whole read.
        return word is not null && table.TryGetValue(word, out var mapped) ? mapped : null;
    }
}
