/*
 * Maps a DNSSEC answer to the domain model by turning the status word into its enum and, only for
 * an active status, building one DS record from the wire values.
 */
namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Mapping;

using System;
using System.Globalization;
using global::Hostpanel.Sdk.Plugins.Registrar;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

// Reads the DNSSEC of a domain. The delegation values are read only while the
// status is active, and an active one must come with its values.
internal static class CloudflareDnssecReader
    {
    public static CloudflareDnssec Read(string operation, CloudflareDnssecWire wire)
        {
        CloudflareDnssecStatus status = CloudflareWords.DnssecStatusOf(wire.Status)
            ?? throw CloudflareUnavailableException.Unexpected(operation, "the DNSSEC has a status that is not documented");
        if (status != CloudflareDnssecStatus.Active)
            {
            // Any status but active yields no DS records, whatever delegation values the wire
            // carries.
            return new CloudflareDnssec(status, Array.Empty<RegistrarDsRecord>());
            }

        // Algorithm and digest type arrive as text, and NumberStyles.None rejects signs, spaces
        // and separators, so "13" parses but " 13" or "+13" fails and throws.
        if (wire.KeyTag is not { } keyTag
            || wire.Digest is not { } digest
            || !int.TryParse(wire.Algorithm, NumberStyles.None, CultureInfo.InvariantCulture, out int algorithm)
            || !int.TryParse(wire.DigestType, NumberStyles.None, CultureInfo.InvariantCulture, out int digestType))
            {
            throw CloudflareUnavailableException.Unexpected(operation, "an active DNSSEC lacks its delegation values");
            }

        // One DS record is built from the single set of delegation values the wire holds.
        return new CloudflareDnssec(
            status,
            new[] { new RegistrarDsRecord(keyTag, algorithm, digestType, digest) });
        }
    }
