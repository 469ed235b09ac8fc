namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

/// <summary>
/// Why no usable reply came back.
/// </summary>
internal enum CloudflareFailureKind
{
    /// <summary>Cloudflare refused because its request limit is reached.</summary>
    RateLimited = 1,

    /// <summary>Cloudflare answered with a server error.</summary>
    ServerError = 2,

    /// <summary>Cloudflare could not be reached.</summary>
    Unreachable = 3,

    /// <summary>Nothing came back within the request's limit.</summary>
    TimedOut = 4,

    /// <summary>The reply is larger than the limit.</summary>
    TooLarge = 5,

    /// <summary>The request was redirected away from Cloudflare's API.</summary>
    RedirectedAway = 6,

    /// <summary>Any other failure.</summary>
    Unexpected = 7
}
