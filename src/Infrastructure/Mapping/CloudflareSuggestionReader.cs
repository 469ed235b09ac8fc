using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Reads a list of suggested names out of the wire shape of
///     <c>GET accounts/{account}/registrar/domain-search</c>, the domain check's shape.
///     A name is suggested when its entry is marked registrable and
///     <see cref="CloudflareAvailabilityReader"/> finds its tier registrable.
/// </summary>
internal static class CloudflareSuggestionReader
{
    /// <summary>Reads the list out of its wire form, in the order served.</summary>
    /// <exception cref="CloudflareUnavailableException">
    ///     With <see cref="CloudflareFailureKind.Unexpected"/> when the answer holds no list of names; when an element is empty;
    ///     when an entry holds no usable name; or when an entry does not say whether its name is registrable.
    /// </exception>
    public static IReadOnlyList<CloudflareDomainName> Read(string operation, CloudflareDomainCheckWire wire)
    {
        // A missing list fails. An empty list gives no suggestions.
        IReadOnlyList<CloudflareCheckedDomainWire>? entries =
            wire.Domains ??
            throw CloudflareUnavailableException.Unexpected(operation, "the answer holds no list of names");
        List<CloudflareDomainName> names = [];
        foreach (CloudflareCheckedDomainWire? entry in entries)
        {
            if (entry is null)
            {
                throw CloudflareUnavailableException.Unexpected(operation, "the answer has an empty element");
            }
            // The name and the registrable flag are checked on every entry before filtering. An
            // unusable entry fails the answer even when it would not be suggested.
            CloudflareDomainName name = CloudflareDomainName.TryParse(entry.Name)
                                        ?? throw CloudflareUnavailableException.Unexpected(operation,
                                            "an entry has no usable name");
            bool registrable = entry.Registrable ??
                               throw CloudflareUnavailableException.Unexpected(operation,
                                   "an entry does not say whether the name is registrable");
            // The tier is read only for entries marked registrable. The short circuit means a
            // non-registrable entry's tier can never fail the answer.
            if (registrable && CloudflareAvailabilityReader.ReadTier(operation, entry).IsRegistrable)
            {
                names.Add(name);
            }
        }
        // The list keeps the order served, and a name served twice appears twice.
        return names;
    }
}
