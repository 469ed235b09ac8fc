using Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain
{
    /// <summary>A zone's own DNSSEC state — distinct from what the parent registry has published.</summary>
    internal sealed record CloudflareDnssec(
        CloudflareDnssecStatus Status,
        IReadOnlyList<RegistrarDsRecord> Records)
    {
        /// <summary>True when DNSSEC is disabled on the zone or is being disabled.</summary>
        public bool IsOff => Status is CloudflareDnssecStatus.Disabled or CloudflareDnssecStatus.PendingDisabled;

        /// <summary>True when this zone's records are exactly the ones held for the domain.</summary>
        public bool Publishes(IReadOnlyList<RegistrarDsRecord> wanted)
        {
            // Order does not matter, but the counts must match, so an extra record held by the
            // zone makes this false. Two empty lists publish each other.
            return wanted.Count == Records.Count && wanted.All(record => Records.Any(held => Same(held, record)));
        }

        private static bool Same(RegistrarDsRecord first, RegistrarDsRecord second)
        {
            // The digest is hex, so one written in upper case still matches the same digest in
            // lower case.
            return first.KeyTag == second.KeyTag
                && first.Algorithm == second.Algorithm
                && first.DigestType == second.DigestType
                && string.Equals(first.Digest, second.Digest, StringComparison.OrdinalIgnoreCase);
        }
    }
}
