namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// How Cloudflare serves registrant and contact details for a domain at the registry WHOIS.
/// </summary>
internal enum CloudflarePrivacyMode
{
    /// <summary>No privacy is enabled for the domain.</summary>
    Off = 1,

    /// <summary>The redacted form of the contacts is what registrant lookups return.</summary>
    Redaction = 2
}
