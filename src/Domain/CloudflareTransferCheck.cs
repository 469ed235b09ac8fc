using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// Whether a name can be transferred, and if not, why.
/// An empty list is clean, a full one is not.
/// </summary>
internal sealed record CloudflareTransferCheck(
	IReadOnlyList<CloudflareTransferReason> Reasons
)
{
	/// <summary>Clean of every reason.</summary>
	public bool IsTransferable => Reasons.Count == 0;
}
