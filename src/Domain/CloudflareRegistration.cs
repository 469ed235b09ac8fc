using Hostpanel.Sdk.Plugins.Registrar;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// Registers a domain for the given number of years, with the privacy
/// and auto-renew choices and the registrant contact.
/// </summary>
internal sealed record CloudflareRegistration(
	CloudflareDomainName Domain,
	int Years,
	bool Privacy,
	bool AutoRenew,
	RegistrarContact Contact
);
