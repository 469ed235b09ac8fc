using System.Linq;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

/// <summary>
///     Reads the transfer check for one name out of the wire shape of
///     <c>POST accounts/{account}/registrar/domain-transfer-check</c>.
///     Each reason is read from its code; an undocumented reason, or a verdict that disagrees with its reasons,
///     makes the answer unusable.
/// </summary>
internal static class CloudflareTransferCheckReader
{
    /// <summary>Reads the check for the name out of the wire form.</summary>
    /// <exception cref="CloudflareUnavailableException">
    ///     With <see cref="CloudflareFailureKind.Unexpected"/> when the answer holds no entry for the name; when the entry does not say
    ///     whether the name is transferable; or when a reason is not documented or the verdict and its reasons disagree.
    /// </exception>
    public static CloudflareTransferCheck Read(
        string operation, CloudflareDomainName domain, CloudflareTransferCheckWire wire)
    {
        // Only the dictionary's values are searched, and its keys are ignored. Null values are
        // skipped and names are compared after parsing. When several entries match, the first one
        // wins. A missing dictionary reads as no entry and fails.
        CloudflareTransferCheckedWire checkedDomain = (wire.Domains?.Values ?? [])
                                                      .OfType<CloudflareTransferCheckedWire>()
                                                      .FirstOrDefault(candidate => CloudflareDomainName.TryParse(
                                                         candidate.Name) ==
                                                         domain)
                                                      ?? throw CloudflareUnavailableException.Unexpected(
                                                          operation, "the answer holds no entry for the name");
        bool transferable = checkedDomain.Transferable ??
                            throw CloudflareUnavailableException.Unexpected(operation,
                                "the entry does not say whether the domain is transferable");
        // A missing reasons list reads as empty. Any reason whose code TransferReasonOf cannot map
        // fails the whole check.
        IReadOnlyList<CloudflareTransferReason> reasons =
        [
            .. (checkedDomain.Reasons ?? []).Select(reason => CloudflareWords.TransferReasonOf(reason?.Code)
                                                              ?? throw CloudflareUnavailableException.Unexpected(
                                                                  operation,
                                                                  "the entry has a reason that is not documented"))
        ];
        // The name must be transferable exactly when there are no reasons. Transferable with
        // reasons fails, and so does not transferable with none.
        if (transferable != (reasons.Count == 0))
        {
            throw CloudflareUnavailableException.Unexpected(operation,
                "the entry and its reasons disagree");
        }
        // Only the reasons are kept, because the verdict follows from whether the list is empty.
        return new CloudflareTransferCheck(reasons);
    }
}
