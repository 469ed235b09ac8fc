using System.Linq;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Reads the zone that hosts a name out of a page of
///     <c>GET zones</c>.
/// </summary>
internal static class CloudflareZoneReader
{
    /// <summary>
    ///     Finds the zone for <paramref name="domain"/> on the page. Zone names are compared as domain names.
    /// </summary>
    /// <param name="operation">The operation named in an error.</param>
    /// <param name="domain">The name whose zone is looked for.</param>
    /// <param name="page">The page of zones.</param>
    /// <returns>The zone, or <see langword="null"/> when the name is not hosted.</returns>
    /// <exception cref="CloudflareUnavailableException">
    ///     With <see cref="CloudflareFailureKind.Unexpected"/> when more than one zone matches the name
    ///     or the matching zone has no usable identifier.
    /// </exception>
    public static CloudflareZone? Read(
        string operation,
        CloudflareDomainName domain,
        CloudflarePageWire<CloudflareZoneWire> page)
    {
        // A missing result reads as no zones, and null zones are skipped. A zone name that does
        // not parse never matches.
        var matched = (page.Result ?? [])
                      .OfType<CloudflareZoneWire>()
                      .Where(zone => CloudflareDomainName.TryParse(zone.Name) == domain)
                      .ToList();
        // No match means the name is not hosted. Two or more matches fail. Past that check exactly
        // one zone matched, and its identifier must be usable.
        return matched.Count == 0
                   ? null
                   : (matched.Count <= 1 &&
                      matched[0].Id is { } zoneId &&
                      CloudflareConnection.IsIdentifier(zoneId)
                          ? new CloudflareZone(zoneId, domain)
                          : throw CloudflareUnavailableException.Unexpected(operation,
                              "the answer holds no single zone with a usable identifier"));
    }
}
