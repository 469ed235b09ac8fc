namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;

/// <summary>The Cloudflare zone a domain name is on.</summary>
internal sealed record CloudflareZone(string Id, CloudflareDomainName Name);
