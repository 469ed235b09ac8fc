/*
 * Checks a registration answer against the requested domain and maps its status, privacy mode and
 * flags into domain info, throwing as soon as a value is missing or undocumented. The checks run
 * in a fixed order, so the first problem found is the one reported.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Reads the registration information of a domain. Every value the registration
// carries is required; only the expiry may be missing, and only for the statuses
// that do not have one yet.
internal static class CloudflareDomainReader
    {
    public static CloudflareDomainInfo Read(string operation, CloudflareDomainName domain, CloudflareRegistrationWire wire)
        {
        // The answered name is parsed before it is compared, so it is matched as a domain name
        // rather than as raw text.
        if (CloudflareDomainName.TryParse(wire.DomainName) != domain)
            {
            throw CloudflareUnavailableException.Unexpected(operation, "the registration is for another domain");
            }

        CloudflareDomainStatus status = CloudflareWords.StatusOf(wire.Status)
            ?? throw CloudflareUnavailableException.Unexpected(operation, "the registration has a status that is not documented");
        CloudflarePrivacyMode privacy = CloudflareWords.PrivacyModeOf(wire.PrivacyMode)
            ?? throw CloudflareUnavailableException.Unexpected(operation, "the registration has a privacy mode that is not documented");
        bool autoRenew = wire.AutoRenew ?? throw CloudflareUnavailableException.Unexpected(operation, "the registration does not say whether it renews by itself");
        bool locked = wire.Locked ?? throw CloudflareUnavailableException.Unexpected(operation, "the registration does not say whether it is locked");

        // A missing expiry is accepted only while registration or transfer is pending; any other
        // status without one throws.
        if (wire.ExpiresAt is null && status is not (CloudflareDomainStatus.RegistrationPending or CloudflareDomainStatus.TransferPending))
            {
            throw CloudflareUnavailableException.Unexpected(operation, "the registration has no expiry");
            }

        // The privacy mode collapses to a flag: only redaction counts as private, and every other
        // documented mode reads as not private.
        return new CloudflareDomainInfo(
            domain,
            status,
            wire.ExpiresAt,
            autoRenew,
            privacy == CloudflarePrivacyMode.Redaction,
            locked);
        }
    }
