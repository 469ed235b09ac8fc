namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// A refusal Cloudflare returned, in the terms the registrar works with.
/// </summary>
internal enum CloudflareRefusal
{
    /// <summary>The domain is not part of the Cloudflare account: an unknown domain.</summary>
    NotFound = 1,

    /// <summary>The key cannot act on this account or on this domain.</summary>
    AccessDenied = 2,

    /// <summary>The sandbox does not support the request.</summary>
    NoSandbox = 3,

    /// <summary>Cloudflare would not act on the domain: a name it cannot serve.</summary>
    DomainRejected = 4
}
