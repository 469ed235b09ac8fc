using System.Text;
using System.Text.Json.Serialization;

namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

/// <summary>The registrant’s address; only the country is ever printed.</summary>
internal sealed record CloudflareAddressWire(
    [property: JsonPropertyName("street")] string Street,
    [property: JsonPropertyName("city")] string City,
    [property: JsonPropertyName("state")] string State,
    [property: JsonPropertyName("postal_code")] string PostalCode,
    [property: JsonPropertyName("country_code")] string CountryCode)
{
    /// <summary>
    /// Street, city, state and postal code always print as "***", even when they are empty. Only
    /// the country code is shown as it stands.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Street = ").Append("***");
        builder.Append(", City = ").Append("***");
        builder.Append(", State = ").Append("***");
        builder.Append(", PostalCode = ").Append("***");
        builder.Append(", CountryCode = ").Append(CountryCode);
        return true;
    }
}

/// <summary>Whether the registration is renewed when it comes near to expiring.</summary>
internal sealed record CloudflareAutoRenewWire([property: JsonPropertyName("auto_renew")] bool AutoRenew);

/// <summary>A CAA record’s data — a flag, a tag, and the value the tag names.</summary>
internal sealed record CloudflareCaaDataWire(
    [property: JsonPropertyName("flags")] int? Flags,
    [property: JsonPropertyName("tag")] string? Tag,
    [property: JsonPropertyName("value")] string? Value);
