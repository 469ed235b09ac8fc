namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using System.Linq;
using global::Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Takes the one entry of a domain check that corresponds to the name. An entry that
// cannot be read in any way is an answer that does not hold.
internal static class CloudflareAvailabilityReader
    {
    public static CloudflareAvailability Read(string operation, CloudflareDomainName domain, CloudflareDomainCheckWire wire)
        {
        // Entries are compared after parsing, as CloudflareDomainName values rather than raw text.
        // A null list and null entries are skipped rather than thrown on.
        CloudflareCheckedDomainWire? entry = (wire.Domains ?? Array.Empty<CloudflareCheckedDomainWire>())
            .OfType<CloudflareCheckedDomainWire>()
            .FirstOrDefault(candidate => CloudflareDomainName.TryParse(candidate.Name) == domain);
        if (entry == null)
            {
            throw CloudflareUnavailableException.Unexpected(operation, "the answer holds no entry for the name");
            }

        // A missing flag is not read as false, because that would report a refusal the API never
        // made.
        if (entry.Registrable is not { } registrable)
            {
            throw CloudflareUnavailableException.Unexpected(operation, "the entry does not say whether the name is registrable");
            }

        if (!registrable)
            {
            CloudflareUnavailableReason? reason = CloudflareWords.ReasonOf(entry.Reason);
            // An unknown reason is not mapped to some other refusal; the whole answer is treated
            // as not holding.
            if (reason is not { } found)
                {
                throw CloudflareUnavailableException.Unexpected(operation, "the entry has a reason that is not documented");
                }

            // A refused name never carries a price.
            return new CloudflareAvailability(found, null);
            }

        return ReadTier(operation, entry);
        }

    // Tells a name free at the standard price apart from one that demands a premium
    // price, which is read from the entry's pricing where it has one.
    public static CloudflareAvailability ReadTier(string operation, CloudflareCheckedDomainWire entry)
        {
        string? tier = entry.Tier;
        // A premium name comes back with the DomainPremium reason, so callers do not take it as
        // free at the standard price. Its price may still be null.
        return tier switch
            {
            CloudflareWords.StandardTier => new CloudflareAvailability(null, null),
            CloudflareWords.PremiumTier => new CloudflareAvailability(CloudflareUnavailableReason.DomainPremium, PriceOf(entry.Pricing)),
            _ => throw CloudflareUnavailableException.Unexpected(operation, "the entry has a tier that is not documented"),
            };
        }

    private static RegistrarPremiumPrice? PriceOf(CloudflarePricingWire? pricing)
        {
        // Missing pricing gives no price rather than an error, and the premium reason still
        // stands.
        return pricing is null
            ? null
            : CloudflarePricing.TryRead(pricing.Currency, pricing.RegistrationCost, pricing.RenewalCost);
        }
    }
