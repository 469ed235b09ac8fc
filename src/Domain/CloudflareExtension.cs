namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// What an extension's registry requires of a registration beyond what Cloudflare asks for
    /// itself. The check is asked about the extension, not the domain, because the requirement is
    /// a fixed property of the registry.
    /// </summary>
    internal sealed record CloudflareExtension(bool NeedsContactExtensions, bool NeedsAcknowledgements)
    {
        /// <summary>True when this gateway can register a domain in the extension.</summary>
        public bool CanBeRegistered => !NeedsContactExtensions && !NeedsAcknowledgements;
    }
}
