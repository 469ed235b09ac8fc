using System.Linq;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Reads a page out of the wire shape of
///     <c>GET accounts/{account}/registrar/registrations</c>: every registered domain on it, and the cursor
///     of the next page. A registration whose name cannot be read makes the operation unavailable instead of
///     being left out of the listing.
/// </summary>
internal static class CloudflareRegistrationPageReader
{
    /// <summary>Reads a page out of its wire shape.</summary>
    /// <exception cref="CloudflareUnavailableException">
    ///     With <see cref="CloudflareFailureKind.Unexpected"/> when no result comes; when an element is empty; when a registration
    ///     holds no usable name; or when <see cref="CloudflareDomainReader"/> rejects a registration.
    /// </exception>
    public static CloudflareRegistrationPage Read(
        string operation, CloudflarePageWire<CloudflareRegistrationWire> page)
    {
        // A missing result fails instead of reading as an empty page. An empty list is a valid
        // page with no domains.
        IReadOnlyList<CloudflareRegistrationWire>? wires = page.Result
                                                           ?? throw CloudflareUnavailableException.Unexpected(
                                                               operation, "the answer holds no result");
        // The collection expression runs the whole query here. One null element fails the page, so
        // no registration is dropped without notice.
        List<CloudflareDomainInfo> domains = [.. wires.Select(element => element
                                                                         ?? throw CloudflareUnavailableException.
                                                                             Unexpected(
                                                                                 operation,
                                                                                 "the answer has an empty element"))
                                                      .Select(element =>
                                                              {
                                                                  // A name that does not parse fails the operation.
                                                                  // Leaving it out would make the listing silently
                                                                  // short.
                                                                  CloudflareDomainName name =
                                                                      CloudflareDomainName.TryParse(element.DomainName)
                                                                      ?? throw CloudflareUnavailableException.
                                                                          Unexpected(
                                                                              operation,
                                                                              "a registration has no usable name");
                                                                  return CloudflareDomainReader.Read(operation, name,
                                                                     element);
                                                              })];
        // An empty cursor is treated like a missing one, and both become null.
        string? cursor = page.ResultInfo?.Cursor;
        return new CloudflareRegistrationPage(domains, string.IsNullOrEmpty(cursor) ? null : cursor);
    }
}
