namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>
    /// How much of anything this gateway will take from the API, and how long it will wait for some.
    /// </summary>
    internal static class CloudflareLimits
    {
        /// <summary>
        /// The smallest usable length for anything measured from one.
        /// </summary>
        public const int MinLength = 1;

        /// <summary>The longest an identifier can be.</summary>
        public const int MaxIdentifierLength = 32;

        /// <summary>
        /// The longest an EPP code can be — well above the longest any registry actually issues,
        /// which lets a valid code clear this check and reach the registry for a refusal with the
        /// registry's own reason.
        /// </summary>
        public const int MaxCredentialLength = 128;

        /// <summary>The shortest registration period — one year.</summary>
        public const int MinYears = 1;

        /// <summary>The longest registration period, and the ceiling for renewal.</summary>
        public const int MaxYears = 10;

        /// <summary>The DNS limit for a whole name.</summary>
        public const int MaxNameLength = 253;

        /// <summary>The DNS limit for one label.</summary>
        public const int MaxLabelLength = 63;

        /// <summary>The lowest TTL Cloudflare accepts.</summary>
        public const int MinTtl = 60;

        /// <summary>The highest TTL Cloudflare accepts.</summary>
        public const int MaxTtl = 86_400;

        /// <summary>
        /// The TTL value Cloudflare reads as automatic.
        /// </summary>
        public const int AutomaticTtl = 1;

        /// <summary>The highest MX/SRV priority Cloudflare accepts.</summary>
        public const int MaxPriority = 65_535;

        /// <summary>The most records one Cloudflare list call returns.</summary>
        public const int RecordsPerPage = 100;

        /// <summary>
        /// The most pages one listing is read to, so that a listing that never ends is not
        /// followed forever.
        /// </summary>
        public const int MaxRecordPages = 100;

        /// <summary>The fewest name suggestions this gateway will ask Cloudflare for.</summary>
        public const int MinSuggestions = 1;

        /// <summary>The smallest page that still shows the caller how many domains there are.</summary>
        public const int ProbePageSize = 1;

        /// <summary>
        /// The largest page of domains one listing call fetches.
        /// </summary>
        public const int ListPageSize = 50;

        /// <summary>The longest pagination cursor this gateway will request a page by or accept one for.</summary>
        public const int MaxCursorLength = 256;

        /// <summary>
        /// The largest body this gateway reads from the API.
        /// </summary>
        public const int MaxResponseBytes = 4 * 1024 * 1024;

        /// <summary>
        /// How long the gateway waits for a response.
        /// </summary>
        public static readonly TimeSpan ResponseDeadline = TimeSpan.FromSeconds(30);
    }
}
