namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>
/// One page of the account's registrations, with the cursor that fetches
/// the one after.
/// </summary>
internal sealed record CloudflareRegistrationPage(
	IReadOnlyList<CloudflareDomainInfo> Registrations,
	string? NextCursor
);
