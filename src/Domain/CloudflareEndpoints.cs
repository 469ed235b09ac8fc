using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// Where the Cloudflare API lives.
    ///
    /// The environment is a path segment rather than a version or a host: the sandbox is a
    /// Cloudflare URL, not a separate domain or a toggle in a request body.
    /// </summary>
    internal static class CloudflareEndpoints
    {
        /// <summary>The one host the gateway talks to.</summary>
        public const string Host = "api.cloudflare.com";

        /// <summary>The API path up to the environment segment.</summary>
        public const string ApiPath = "/client/v4/";

        /// <summary>
        /// These come after ApiPath. Its trailing slash keeps "/client/v4/" when a relative path is
        /// resolved against BaseUri, because a base without one loses its last segment.
        /// </summary>
        private const string ProductionSegment = "registrar";
        /// <summary>
        /// Sandbox and production differ only in this segment. The host and the API path are the
        /// same for both.
        /// </summary>
        private const string SandboxSegment = "registrar-sandbox";

        /// <summary>The base every request is resolved against.</summary>
        public static readonly Uri BaseUri = new($"{Uri.UriSchemeHttps}{Uri.SchemeDelimiter}{Host}{ApiPath}");

        /// <summary>
        /// The path segment an environment selects.
        /// </summary>
        public static string SegmentOf(CloudflareEnvironment environment) => environment switch
        {
            CloudflareEnvironment.Production => ProductionSegment,
            CloudflareEnvironment.Sandbox => SandboxSegment,
            _ => throw new ArgumentOutOfRangeException(nameof(environment), environment, "Not a Registrar environment.")
        };
    }
}
