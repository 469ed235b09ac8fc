using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// The availability lookup of one domain name, as one of the supported
/// extensions sees it.
/// </summary>
internal sealed record CloudflareAvailability(CloudflareUnavailableReason? Reason, RegistrarPremiumPrice? PremiumPrice = null)
{
    /// <summary><c>true</c> when the name is free for the current account.</summary>
    public bool IsRegistrable => Reason is null;
}
