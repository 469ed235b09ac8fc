/*
 * Records that map Cloudflare's JSON fields by name, for bodies the serializer writes and answers
 * it reads back. Several replace the record's PrintMembers so that ToString masks personal data or
 * leaves fields out. Members marked WhenWritingNull are dropped from the written JSON when null
 * instead of being sent as null.
 */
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
    /// Each line is masked with the same fixed text whatever its value, so neither its length nor
    /// whether it is empty shows.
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

/// <summary>
/// One page of a listed answer. Success is nullable and defaults to null, so an answer that omits
/// it reaches CloudflareEnvelopes.PageOf as null and is rejected there.
/// </summary>
internal sealed record CloudflarePageWire<T>(
    [property: JsonPropertyName("result")]      IReadOnlyList<T>      Result,
    [property: JsonPropertyName("result_info")] CloudflareResultInfoWire ResultInfo,
    [property: JsonPropertyName("success")]     bool?                 Success = null) where T : class;

internal sealed record CloudflareErrorWire(
    [property: JsonPropertyName("code")]    int?    Code,
    [property: JsonPropertyName("message")] string? Message)
{
    /// <summary>
    /// Only the numeric code is printed; the message text stays out of ToString.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Code = ").Append(Code);
        return true;
    }
}

/// <summary>
/// Costs are held as strings, so the JSON must give them as strings; a number there makes
/// System.Text.Json throw, which CloudflareJson.TryRead turns into null.
/// </summary>
internal sealed record CloudflarePricingWire(
    [property: JsonPropertyName("currency")]          string Currency,
    [property: JsonPropertyName("registration_cost")] string RegistrationCost,
    [property: JsonPropertyName("renewal_cost")]      string RenewalCost);

internal sealed record CloudflareExtensionWire(
    [property: JsonPropertyName("registration_schema")] CloudflareSchemaWire RegistrationSchema);

internal sealed record CloudflarePostalInfoWire(
    [property: JsonPropertyName("name")]         string            Name,
    [property: JsonPropertyName("organization"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Organization,
    [property: JsonPropertyName("address")]      CloudflareAddressWire Address)
{
    /// <summary>
    /// Organization prints as null or masked, so a log shows whether one was given without showing
    /// it.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Name = ").Append("***");
        builder.Append(", Organization = ").Append(Organization == null ? "null" : "***");
        builder.Append(", Address = ").Append("***");
        return true;
    }
}

/// <summary>
/// Ttl is a plain int and is always written; every nullable member is left out of the JSON when
/// unset, so a body sends only the parts its record needs.
/// </summary>
internal sealed record CloudflareRecordBodyWire(
    [property: JsonPropertyName("type")]                            string               Type,
    [property: JsonPropertyName("name")]                            string               Name,
    [property: JsonPropertyName("content"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] string? Content,
    [property: JsonPropertyName("ttl")]                             int                  Ttl,
    [property: JsonPropertyName("priority"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  int?  Priority,
    [property: JsonPropertyName("proxied"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  bool?   Proxied  = null,
    [property: JsonPropertyName("comment"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  string? Comment = null,
    [property: JsonPropertyName("data"),    JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]  CloudflareCaaDataWire? Data = null);
